/*
 * Validation rule that passes only when the value is a KBObjectReference that is neither null nor
 * None. It returns its dependency names exactly as given.
 */
using Jalnora.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class NotEmptyKBObjectReferencePropertyValidResolver : IValidResolver
    {
        string[] dependencies;

        public NotEmptyKBObjectReferencePropertyValidResolver(string[] dependencies)
        {
            this.dependencies = dependencies;
        }

        public string[] GetDependencies()
        {
            return dependencies;
        }

        public bool IsValid(IPropertyBag propertyBag, object value)
        {
            // Null is rejected before the cast; a non-null value of another type makes the cast
            // throw.
            return value != null && !Jalnora.Architecture.Common.Objects.KBObjectReference.IsNone((Jalnora.Architecture.Common.Objects.KBObjectReference)value);
        }
    }
}
