/*
 * A field definition for an attribute. Each constructor forwards to a FieldDefinition constructor,
 * and Get looks up the attribute in a KBModel by this definition's Name.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace LanviRa.Utils
{
    public class AttributeDefinition : FieldDefinition
    {
        public AttributeDefinition(string Name) : base(Name)
        {
        }

        public AttributeDefinition(string Name, string DataType) : base(Name, DataType)
        {
        }

        /// <summary>
        /// The enum is passed as its name through ToString, unlike the next two overloads, which
        /// pass the DataTypes value itself.
        /// </summary>
        public AttributeDefinition(string Name, DataTypes Datatype) : base(Name, Datatype.ToString())
        {
        }

        public AttributeDefinition(string Name, DataTypes Datatype, int length) : base(Name, Datatype, length)
        {
        }

        public AttributeDefinition(string Name, DataTypes Datatype, int precision, int scale) : base(Name, Datatype, precision, scale)
        {
        }

        public AttributeDefinition(string name, Attribute att) : base(name, att)
        {
        }

        /// <summary>
        /// Takes the definition name from att.Name, so att must not be null.
        /// </summary>
        public AttributeDefinition(Attribute att) : base(att.Name, att)
        {
        }

        /// <summary>
        /// Looks the attribute up by name on every call. What comes back when no attribute has that
        /// name is whatever Attribute.Get returns.
        /// </summary>
        public Jalnora.Genexus.Common.Objects.Attribute Get(KBModel model)
        {
            return Attribute.Get(model, this.Name);
        }
    }
}
