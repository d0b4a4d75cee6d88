/*
 * Describes a KBObject by qualified name and type GUID, keeps a set of other definitions it
 * references, and resolves it against a KBModel on demand. Shorter constructors default the type
 * to ObjClass.Procedure and the references to a shared empty array. GetExisting turns a failed
 * lookup into an ApplicationException, while TypeName and ModuleName are recomputed on every read.
 */
namespace LanviRa.Utils
{
    public class ObjectDefinition
    {
        /// <summary>
        /// Shared zero-length array for constructors given no references; the constructor only
        /// reads it.
        /// </summary>
        private static ObjectDefinition[] EmptyReferences = new ObjectDefinition[] { };

        public readonly Jalnora.Architecture.Common.Objects.QualifiedName QualifiedName;

        private System.Guid m_TypeGuid;

        public string TypeName
        {
            // Looked up through the package manager on each read, and ToString depends on it.
            get { return Jalnora.Architecture.Common.Packages.PackageManager.Manager.GetKBObjectDescriptor(TypeGuid).Name; }
        }

        public string Name
        {
            get { return QualifiedName.ObjectName; }
        }

        public string QualifiedNameStr
        {
            get { return QualifiedName.ToString(); }
        }

        public System.Guid TypeGuid
        {
            get { return m_TypeGuid; }
            private set { m_TypeGuid = value; }
        }

        private System.Collections.Generic.HashSet<ObjectDefinition> references;

        public ObjectDefinition(Jalnora.Architecture.Common.Objects.QualifiedName qName, System.Guid objectType, ObjectDefinition[] references)
        {
            // The set must exist before the loop because AddReference writes into it.
            TypeGuid = objectType; this.references = new System.Collections.Generic.HashSet<ObjectDefinition>();
            for (int i = 0; i < references.Length; i += 1)
            {
                AddReference(references[i]);
            }

            QualifiedName = qName;
        }

        public ObjectDefinition(Jalnora.Architecture.Common.Objects.QualifiedName qName, System.Guid objectType)
            : this(qName, objectType, EmptyReferences) { }

        public ObjectDefinition(string name, System.Guid objectType, ObjectDefinition[] references)
            : this(new Jalnora.Architecture.Common.Objects.QualifiedName(name), objectType, references) { }

        public ObjectDefinition(string name, System.Guid objectType)
            : this(name, objectType, EmptyReferences) { }

        public ObjectDefinition(string name)
            : this(name, Jalnora.Genexus.Common.ObjClass.Procedure, EmptyReferences) { }

        public ObjectDefinition(string name, ObjectDefinition[] references)
            : this(name, Jalnora.Genexus.Common.ObjClass.Procedure, references) { }

        public Jalnora.Architecture.Common.Objects.KBObject Get(Jalnora.Architecture.Common.Objects.KBModel model)
        {
            return Jalnora.Architecture.Common.Objects.KBObject.Get(model, TypeGuid, QualifiedName);
        }

        public T GetExisting<T>(Jalnora.Architecture.Common.Objects.KBModel model) where T : Jalnora.Architecture.Common.Objects.KBObject
        {
            // The as cast gives null both when nothing is found and when the found object is not a
            // T, so either case throws below.
            T result = Get(model) as T;
            if (result == null)
            {
                throw new System.ApplicationException(string.Format(UserMessages.StandardObjectNotFound, Jalnora.Architecture.Common.Packages.PackageManager.Manager.GetKBObjectDescriptor(typeof(T).GUID).Name, QualifiedNameStr));
            }
            return result;
        }
        public string ModuleName
        {
            get
            {
                // Drops the last dot-separated segment: "A.B.Proc" gives "A.B", and a name with no
                // dot gives an empty string.
                string[] fqnSplit = QualifiedNameStr.Split(new char[] { '.' });
                return string.Join(".", System.Linq.Enumerable.Take(fqnSplit, fqnSplit.Length - 1));
            }
        }

        /// <summary>
        /// Returns the internal set itself, so later AddReference calls show through an enumerable
        /// read earlier.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ObjectDefinition> References
        {
            get { return references; }
        }

        public void AddReference(ObjectDefinition reference)
        {
            // Duplicates are judged by reference equality because this class does not override
            // Equals or GetHashCode, so two definitions with the same name stay separate entries.
            if (!references.Contains(reference))
            {
                references.Add(reference);
            }
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", QualifiedName, TypeName);
        }
    }
}
