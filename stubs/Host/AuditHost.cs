// Stand-in for the outside host IDE's SDK (what the audit package calls besides the model):
// message positions, data views, deployment units, files, knowledge-base creation, resolver
// factories and the host's property helpers; plain working versions of the called members.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Location;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;

namespace Jalnora.Architecture.Common.Location
{
    /// <summary>A place a message points at: an object.</summary>
    public class KBObjectPosition : IPosition
    {
        public KBObjectPosition(KBObjectPart part) { Object = part?.KBObject; }
        public KBObjectPosition(KBObject obj) { Object = obj; }
        public KBObject Object { get; }
    }

    /// <summary>Any part of an object.</summary>
    public class KBObjectAnyPosition : KBObjectPosition
    {
        public KBObjectAnyPosition(KBObject obj) : base(obj) { }
    }

    /// <summary>A property of an object.</summary>
    public class KBObjectPropertyPosition : KBObjectPosition
    {
        public KBObjectPropertyPosition(KBObject obj, string propertyName) : base(obj) { PropertyName = propertyName; }
        public string PropertyName { get; }
    }

}

namespace Jalnora.Common.Location
{
    /// <summary>A file or address.</summary>
    public class UrlPosition : IPosition
    {
        public UrlPosition(string url, string text) { Url = url; Text = text; }
        public string Url { get; }
        public string Text { get; }
    }
}

namespace Jalnora.Common.Diagnostics
{
    public partial class OutputError
    {
        public OutputError(string text, params IPosition[] positions) : this(null, text, MessageLevel.Error, positions) { }
    }
}

namespace Jalnora.Udm.Framework
{
    /// <summary>An entity that can be saved.</summary>
    public abstract class Entity : PropertyManager
    {
        private static readonly System.Text.RegularExpressions.Regex NameRegEx = new System.Text.RegularExpressions.Regex(@"^[A-Za-z_][A-Za-z0-9_]*$");
        protected Entity(string definitionKey) : base(null, definitionKey) { }
        public virtual void Save() { }

        /// <summary>Whether a text can be the name of an object or module: a letter or _ then letters, digits or _.</summary>
        public static bool MatchesNameRegEx(string name) => name != null && NameRegEx.IsMatch(name);
    }
}

namespace Jalnora.Architecture.Common.Objects
{
    public enum ModelType { Design, Target }

    public enum LinkType { UsedObject, Parent }

    public partial class Entity
    {
        public virtual string Name { get; set; }
    }

    public partial class KBModel
    {
        public ModelType Type => IsDesignModel ? ModelType.Design : ModelType.Target;

        /// <summary>The version's name for a design model, the environment's for a target model.</summary>
        public override string Name
        {
            get => IsDesignModel ? KBVersion.Name : Environment.Name;
            set { if (IsDesignModel) KBVersion.Name = value; else Environment.Name = value; }
        }

        /// <summary>The objects of the model that are of the given kind.</summary>
        public IEnumerable<Entity> GetEntitiesByType(Guid type) => Objects.Where(o => o.Type == type).ToList();
    }

    public partial class KBEnvironment
    {
        /// <summary>The name the environment's generated files use.</summary>
        public string TargetName => Name;

        /// <summary>The target models of the version's environments.</summary>
        public IEnumerable<KBModel> Models => Version.Environments.Select(e => e.TargetModel);
    }

    /// <summary>Deletes models: an environment's target model deletes the environment.</summary>
    public class ModelManager
    {
        private readonly KnowledgeBase kb;
        internal ModelManager(KnowledgeBase kb) { this.kb = kb; }
        public void Delete(KBModel model)
        {
            if (model.IsDesignModel) model.KBVersion.Delete();
            else model.KBVersion.RemoveEnvironment(model.Environment);
        }
    }

    public partial class KnowledgeBase
    {
        public ModelManager ModelManager => new ModelManager(this);

        /// <summary>
        /// Creates a knowledge base in the connection's folder from a template: the template's
        /// kb.xml with the name, language and folder given, then opens it.
        /// </summary>
        public static KnowledgeBase Create(ConnectionInfo connectionInfo, KbTemplate template)
        {
            Directory.CreateDirectory(connectionInfo.Directory);
            var doc = XDocument.Parse(template.Content);
            doc.Root.SetAttributeValue("name", connectionInfo.KBName ?? Path.GetFileName(connectionInfo.Directory));
            foreach (var version in doc.Root.Elements("Version"))
                version.SetAttributeValue("name", connectionInfo.KBName ?? Path.GetFileName(connectionInfo.Directory));
            if (template.Language != null)
            {
                var props = doc.Root.Element("Properties") ?? new XElement("Properties");
                if (props.Parent == null) doc.Root.AddFirst(props);
                props.Add(new XElement("Property", new XAttribute("name", "KBLanguage"), template.Language));
            }
            doc.Save(Path.Combine(connectionInfo.Directory, Jalnora.Host.KbXml.KbFileName));
            return Jalnora.Host.KbXml.Load(connectionInfo.Directory);
        }
    }

    public partial class ConnectionInfo
    {
        public ConnectionInfo() { }
        public string Directory { get; set; }
        public string KBName { get; set; }
        public bool CreateDbInKbFolder { get; set; }
        public string ServerInstance { get; set; }
    }

    /// <summary>A knowledge-base template file: the kb.xml a new knowledge base starts from.</summary>
    public class KbTemplate
    {
        public string Content { get; set; }
        public string Language { get; set; }
        public string Path { get; set; }
    }

    public partial class KBObjectReference
    {
        public KBObject GetKBObject(KBModel model) => GetObject(model);
    }

    public abstract partial class KBObject
    {
        private readonly HashSet<string> dirty = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private DateTime timestamp = DateTime.UtcNow;

        /// <summary>Whether properties or content changed since the object was last saved.</summary>
        public bool Dirty { get => dirty.Count > 0 || contentDirty; set { if (!value) dirty.Clear(); contentDirty = value; } }
        private bool contentDirty;

        /// <summary>The properties changed since the object was last saved.</summary>
        public IList<Property> DirtyProperties => dirty.Select(n => new Property(n, GetPropertyValue(n), IsPropertyDefault(n))).ToList();

        public DateTime Timestamp => timestamp;

        internal void MarkDirty(string name) { dirty.Add(name); }
        internal void MarkSaved() { dirty.Clear(); contentDirty = false; timestamp = DateTime.UtcNow; }

        public override void SetPropertyValue(string name, object value)
        {
            if (!Equals(GetPropertyValue(name), value)) MarkDirty(name);
            base.SetPropertyValue(name, value);
        }

        public IEnumerable<EntityReference> GetReferencesTo(LinkType linkType) => Model.GetReferencesTo(this);
    }
}

namespace Jalnora.Architecture.Common.Services
{
    /// <summary>Reads an XML file into an object.</summary>
    public static class XmlSerializer<T> where T : class, new()
    {
        /// <summary>A knowledge-base template is the kb.xml text of the file; other types use XmlSerializer.</summary>
        public static T Deserialize(string file)
        {
            if (typeof(T) == typeof(KbTemplate))
                return new KbTemplate { Content = File.ReadAllText(file) } as T;
            using (var stream = File.OpenRead(file))
                return (T)new System.Xml.Serialization.XmlSerializer(typeof(T)).Deserialize(stream);
        }
    }
}

namespace Jalnora.Core.UI.Managers
{
    /// <summary>Opens knowledge bases by their folder or a file in it.</summary>
    public static class KnowledgeBaseManager
    {
        public static KnowledgeBase Open(string uri)
        {
            string folder = Directory.Exists(uri) ? uri : Path.GetDirectoryName(uri);
            return Jalnora.Host.KbXml.Load(folder);
        }
    }
}

namespace Jalnora.Genexus.Common.Parts
{
    /// <summary>How a data view maps to one DBMS: its properties (schema, name, external name...).</summary>
    public class DataViewStructurePlatform
    {
        public int Dbms { get; }
        public string Description { get; }
        public PropertyManager Properties { get; }
    }

    public class DataViewStructurePart : KBObjectPart
    {
        public DataViewStructurePart(KBObject kbObject) : base(kbObject) { }
        public List<DataViewStructurePlatform> Platforms { get; } = new List<DataViewStructurePlatform>();
        public bool Dirty { get; set; }
    }

    /// <summary>The content of a file object.</summary>
    public class BlobPart : KBObjectPart
    {
        public BlobPart(KBObject kbObject) : base(kbObject) { }
    }
}

namespace Jalnora.Genexus.Common.Objects
{
    public partial class DataView
    {
        public DataViewStructurePart DataViewStructure => Parts.Get<DataViewStructurePart>();
        public static DataView Get(KBModel model, int id) => model.Objects.OfType<DataView>().FirstOrDefault(d => d.Id == id);
    }

    public partial class Language
    {
        public static Language Get(KBModel model, int id) => model.Objects.OfType<Language>().FirstOrDefault(l => l.Id == id);
    }

    /// <summary>A deployment unit: the objects deployed together.</summary>
    [System.Runtime.InteropServices.Guid("4c5cfb0e-7f2b-4b7e-9b7f-0d5e5e2a6c07")]
    public class DeploymentUnitCategory : KBObject
    {
        public DeploymentUnitCategory(KBModel model) : base(model) { DeploymentUnitDefinition = new DeploymentUnitDefinition(this); }
        public DeploymentUnitDefinition DeploymentUnitDefinition { get; }
        public static DeploymentUnitCategory Get(KBModel model, string name) =>
            model.Objects.OfType<DeploymentUnitCategory>().FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public class DeploymentUnitDefinition
    {
        public DeploymentUnitDefinition(DeploymentUnitCategory category) { Category = category; }
        public DeploymentUnitCategory Category { get; }
        public List<DefinitionMember> Members { get; } = new List<DefinitionMember>();
    }

    public class DefinitionMember
    {
        public DefinitionMember(DeploymentUnitDefinition definition) { Definition = definition; }
        public DeploymentUnitDefinition Definition { get; }
        public KBObject Object { get; set; }
    }
}

namespace Jalnora.Genexus.Common.Wiki
{
    public partial class WikiFileKBObject
    {
        public BlobPart BlobPart => Parts.Get<BlobPart>();
        public static WikiFileKBObject Get(KBModel model, QualifiedName name) => KBObject.Get(model, typeof(WikiFileKBObject).GUID, name) as WikiFileKBObject;
    }

    /// <summary>Reads a file's content into a file object.</summary>
    public static class BlobKBObjectHelper
    {
        public static void UpdateFileContent(WikiFileKBObject file, string path)
        {
            byte[] content = File.ReadAllBytes(path);
            if (!content.SequenceEqual(file.Content)) { file.Content = content; file.Dirty = true; }
            file.FileName = Path.GetFileName(path);
        }
    }
}

namespace Jalnora.Genexus.Common.Resolvers
{
}

namespace Jalnora.Common.Properties
{
    /// <summary>Ready-made resolvers.</summary>
    public static class ControlsResolversFactory
    {
        public static readonly IVisibleResolver NoVisible = new InvisibleResolver();
    }
}

namespace Jalnora.Genexus.Common.Properties
{
    public static class DS_DB2400
    {
        public const string DatabaseName_DisplayName = "Database name";
    }

    public static partial class MODEL
    {
        /// <summary>The time zone the model stores date-times in ("0000" is UTC), or null.</summary>
        public static object GetDateTimeStorageTimezone(KBModel model) => model?.GetPropertyValue("DateTimeStorageTimezone");
    }
}

namespace Jalnora.Common.Properties
{
    public partial class PropertiesObject
    {
        public void ResetProperty(string name) => ResetPropertyValue(name);

        /// <summary>The value a text stands for, in the type of the property's definition.</summary>
        public object GetPropertyValueFromString(string name, string text)
        {
            Type type = GetPropertyDefinition(name)?.Type;
            return type == null ? text : ConvertTo(type, text);
        }
    }

    /// <summary>How a property that refers to an object behaves.</summary>
    public class KBObjectReferenceSettingsAttribute : System.Attribute
    {
        public bool UseDesignModel { get; set; }
        public bool AllowNone { get; set; } = true;
        public ReferenceType DeclareReferences { get; set; }
    }

    public enum ReferenceType { Undefined, Hard, Weak }

    public partial class PropDefinition
    {
        public List<System.Attribute> Attributes { get; } = new List<System.Attribute>();
    }
}
