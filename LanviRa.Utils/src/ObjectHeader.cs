/*
 * Immutable header holding an object's type GUID, name and description. Equality and hashing use
 * only type and name, so headers that differ only in description compare equal, and ToString shows
 * the description.
 */
namespace LanviRa.Utils
{
    public class ObjectHeader
    {
        public readonly System.Guid Type;
        public readonly string Name;
        public readonly string Description;

        public ObjectHeader(System.Guid type, string name, string description)
        {
            Type = type;
            Name = name;
            Description = description;
        }

        public override string ToString()
        {
            return Description;
        }

        public override bool Equals(object obj)
        {
            if (obj is ObjectHeader)
            {
                return Type.Equals((obj as ObjectHeader).Type) && Name == (obj as ObjectHeader).Name;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // A null Name throws here, although Equals accepts it.
            return Name.GetHashCode() + Type.GetHashCode();
        }
    }
}
