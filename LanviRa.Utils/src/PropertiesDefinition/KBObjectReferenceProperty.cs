/*
 * Base class for properties whose value is a knowledge-base object reference. It can read that
 * value from an XML node, or turn a stored reference back into a name key resolved against a
 * model.
 */
using System;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public abstract partial class KBObjectReferenceProperty : Property<KBObjectReference>
    {
        protected KBObjectReferenceProperty(string name, string displayName) : base(name, displayName) { }

        /// <summary>
        /// Parses the node's string through GetNameKey. A value that cannot be parsed yields
        /// KBObjectReference.None rather than null.
        /// </summary>
        public KBObjectReference GetValue(XmlNode node, Jalnora.Architecture.Common.Objects.KBModel model)
        {
            Jalnora.Architecture.Common.Objects.KBObjectNameKey nameKey = this.GetNameKey(node, model);
            if (nameKey != null)
                return new Jalnora.Architecture.Common.Objects.KBObjectReference(nameKey);

            return Jalnora.Architecture.Common.Objects.KBObjectReference.None;
        }

        public Jalnora.Architecture.Common.Objects.KBObjectNameKey GetNameKey(XmlNode node, Jalnora.Architecture.Common.Objects.KBModel model)
        {
            Jalnora.Architecture.Common.Objects.KBObjectNameKey nameKey;
            // A failed TryParse returns null, so callers must check the result before using it.
            if (Jalnora.Architecture.Common.Objects.KBObjectNameKey.TryParse(this.GetStringValue(node), model, out nameKey))
                return nameKey;
            else
                return null;
        }

        public Jalnora.Architecture.Common.Objects.KBObjectNameKey GetNameKey(Jalnora.Common.Properties.IPropertyBag kbobject, Jalnora.Architecture.Common.Objects.KBModel model)
        {
            // Rebuilds the key from the reference's type and its full qualified name within the
            // given model. A null stored reference gives null.
            Jalnora.Architecture.Common.Objects.KBObjectReference reference = this.GetValue(kbobject);
            if (reference != null)
                return new KBObjectNameKey(model, reference.Type, new Jalnora.Architecture.Common.Objects.QualifiedName(reference.GetFullQualifiedName(model)));
            else
                return null;
        }
    }
}
