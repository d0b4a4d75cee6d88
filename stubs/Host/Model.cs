// Stand-in for the outside host IDE's SDK (knowledge base, models, versions, objects): plain
// in-memory objects; save stores, delete removes, get finds by type and name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Genexus.Common.Entities;

namespace Jalnora.Architecture.Common.Objects
{
    /// <summary>A name with its module path, such as "Module.Object".</summary>
    public partial class QualifiedName
    {
        public QualifiedName(string name)
        {
            name = name ?? "";
            int dot = name.LastIndexOf('.');
            ModuleName = dot < 0 ? "" : name.Substring(0, dot);
            ObjectName = dot < 0 ? name : name.Substring(dot + 1);
        }

        public QualifiedName(Module module, string name)
        {
            ModuleName = module == null || module.IsRoot ? "" : module.QualifiedNameString;
            ObjectName = name;
        }

        public string ModuleName { get; }
        public string ObjectName { get; }

        public Module GetModule(KBModel model) => ModuleName.Length == 0 ? Module.GetRoot(model) : Module.Get(model, new QualifiedName(ModuleName));

        public override string ToString() => ModuleName.Length == 0 ? ObjectName : ModuleName + "." + ObjectName;
        public override bool Equals(object obj) => obj is QualifiedName q && string.Equals(ToString(), q.ToString(), StringComparison.OrdinalIgnoreCase);
        public override int GetHashCode() => ToString().ToLowerInvariant().GetHashCode();
    }

    /// <summary>Identifies an entity by its type and id.</summary>
    public partial class EntityKey
    {
        public EntityKey(Guid type, int id) { Type = type; Id = id; }
        public Guid Type { get; }
        public int Id { get; }
        public override bool Equals(object obj) => obj is EntityKey k && k.Type == Type && k.Id == Id;
        public override int GetHashCode() => Type.GetHashCode() ^ Id;
        public override string ToString() => Type + ":" + Id;
    }

    /// <summary>Anything the knowledge base stores: it has a key and a property bag.</summary>
    public abstract partial class Entity : Jalnora.Udm.Framework.Entity
    {
        private static int lastId;

        protected Entity(string definitionKey) : base(definitionKey)
        {
            Owner = this;
            Id = System.Threading.Interlocked.Increment(ref lastId);
        }

        public Guid Type => GetType().GUID;
        public int Id { get; internal set; }
        public int VersionId { get; internal set; } = 1;
        public EntityKey Key => new EntityKey(Type, Id);
    }

    /// <summary>A folder with one plain XML file; it holds versions, each with its models.</summary>
    public partial class KnowledgeBase
    {
        private readonly List<KBVersion> versions = new List<KBVersion>();
        private static readonly List<KnowledgeBase> open = new List<KnowledgeBase>();

        public KnowledgeBase(string location, string name)
        {
            Location = location;
            Name = name;
            Properties = new PropertyManager(this, "KnowledgeBase");
        }

        public string Name { get; set; }
        public string Location { get; }
        public bool IsOpen { get; internal set; }
        public PropertyManager Properties { get; }
        public ConnectionInfo ConnectionInfo => new ConnectionInfo(Location);
        public IList<KBVersion> Versions => versions;
        public KBVersion ActiveVersion { get; set; }
        public KBModel DesignModel => ActiveVersion?.Model;
        public KBEnvironment Environment => ActiveVersion?.Environment;

        public KBVersion AddVersion(string name, KBVersion parent)
        {
            var version = new KBVersion(this, name, parent);
            versions.Add(version);
            if (ActiveVersion == null) ActiveVersion = version;
            return version;
        }

        internal void RemoveVersion(KBVersion version)
        {
            versions.Remove(version);
            if (ActiveVersion == version) ActiveVersion = versions.FirstOrDefault();
        }

        /// <summary>Models, in any version, that hold the entity of that type and id.</summary>
        public IEnumerable<KBModel> GetModelsByEntityVersion(Guid type, int id, int versionId)
        {
            foreach (var version in versions)
                foreach (var model in version.Models)
                    if (model.Objects.Any(o => o.Type == type && o.Id == id && o.VersionId == versionId))
                        yield return model;
        }

        public void ReloadModels() { }

        /// <summary>The knowledge base opened last and still open in this process.</summary>
        public static KnowledgeBase Current => open.LastOrDefault();

        public void Open() { IsOpen = true; open.Remove(this); open.Add(this); }
        public void Close() { IsOpen = false; open.Remove(this); }
    }

    /// <summary>Where a knowledge base is opened from.</summary>
    public partial class ConnectionInfo
    {
        public ConnectionInfo(string directory) { Directory = directory; }
    }

    /// <summary>A version of the knowledge base: a design model and its environments.</summary>
    public partial class KBVersion
    {
        private readonly List<KBEnvironment> environments = new List<KBEnvironment>();

        internal KBVersion(KnowledgeBase kb, string name, KBVersion parent)
        {
            KB = kb; Name = name; Parent = parent;
            Model = new KBModel(kb, this, null);
        }

        public KnowledgeBase KB { get; }
        public string Name { get; set; }
        public KBVersion Parent { get; }
        public KBModel Model { get; }
        public bool IsFrozen { get; set; }
        public IList<KBEnvironment> Environments => environments;
        public KBEnvironment Environment { get; set; }
        public IEnumerable<KBModel> Models => new[] { Model }.Concat(environments.Select(e => e.TargetModel));

        public KBEnvironment AddEnvironment(string name)
        {
            var environment = new KBEnvironment(this, name);
            environments.Add(environment);
            if (Environment == null) Environment = environment;
            return environment;
        }

        public void RemoveEnvironment(KBEnvironment environment)
        {
            environments.Remove(environment);
            if (Environment == environment) Environment = environments.FirstOrDefault();
        }

        public void Delete() { KB.RemoveVersion(this); }

        public static KBVersion Get(KnowledgeBase kb, string name) => kb?.Versions.FirstOrDefault(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));
        public static KBVersion GetActive(KnowledgeBase kb) => kb?.ActiveVersion;
    }

    /// <summary>An environment: its target model holds data stores and generators.</summary>
    public partial class KBEnvironment
    {
        internal KBEnvironment(KBVersion version, string name)
        {
            Version = version; Name = name;
            TargetModel = new KBModel(version.KB, version, this);
        }

        public string Name { get; set; }
        public KBVersion Version { get; }
        public KBModel DesignModel => Version.Model;
        public KBModel TargetModel { get; }
    }

    /// <summary>A model: the design model of a version, or the target model of an environment.</summary>
    public partial class KBModel : Entity
    {
        private readonly List<KBObject> objects = new List<KBObject>();

        internal KBModel(KnowledgeBase kb, KBVersion version, KBEnvironment environment) : base("KBModel")
        {
            KB = kb; KBVersion = version; ownEnvironment = environment;
            Parts = new ModelPartCollection();
        }

        private readonly KBEnvironment ownEnvironment;
        public KnowledgeBase KB { get; }
        public KBVersion KBVersion { get; }
        public KBEnvironment Environment => ownEnvironment ?? KBVersion.Environment;
        public bool IsDesignModel => ownEnvironment == null;
        public bool IsReadOnly { get; set; }
        public string TargetPath => Environment == null ? null : System.IO.Path.Combine(KB.Location, Environment.Name);
        public ModelPartCollection Parts { get; }
        public IEnumerable<KBObject> Objects => objects;

        public KBModel GetDesignModel() => KBVersion.Model;
        public T GetAs<T>() where T : class => this as T ?? (typeof(T) == typeof(GxModel) ? new GxModel(this) as T : null);

        internal void Store(KBObject obj) { if (!objects.Contains(obj)) objects.Add(obj); }
        internal void Remove(KBObject obj) { objects.Remove(obj); }

        /// <summary>Objects whose properties or parts name the given entity.</summary>
        public IEnumerable<EntityReference> GetReferencesTo(Entity entity)
        {
            foreach (var obj in objects)
                if (obj != entity && obj.References(entity))
                    yield return new EntityReference(obj, entity);
        }

        public override void Save() { }
    }

    /// <summary>A reference from one entity to another.</summary>
    public partial class EntityReference
    {
        public EntityReference(Entity from, Entity to) { From = from; To = to; }
        public Entity From { get; }
        public Entity To { get; }
    }

    /// <summary>The parts of a model (data stores, generators), created on first use.</summary>
    public class ModelPartCollection
    {
        private readonly Dictionary<Type, object> parts = new Dictionary<Type, object>();
        public T Get<T>() where T : class, new()
        {
            if (!parts.TryGetValue(typeof(T), out object part))
                parts[typeof(T)] = part = new T();
            return (T)part;
        }
    }

    /// <summary>An object of the knowledge base: a named entity in a module, with parts.</summary>
    public abstract partial class KBObject : Entity
    {
        protected KBObject(KBModel model) : base(null)
        {
            Model = model;
            DefinitionKey = GetType().Name;
            Parts = new KBObjectPartCollection(this);
        }

        public KBModel Model { get; internal set; }
        public string Description { get; set; }
        public Module Module { get; set; }
        public KBObject Parent { get; set; }
        public KBObjectPartCollection Parts { get; }
        public virtual KBObjectDescriptor TypeDescriptor => KBObjectDescriptor.Get(GetType());
        public KnowledgeBase KB => Model.KB;
        public QualifiedName QualifiedName => new QualifiedName(Module, Name);
        public string QualifiedNameString => QualifiedName.ToString();

        /// <summary>Stores the object in its model, after the host's save events.</summary>
        public override void Save()
        {
            if (Module == null && TypeDescriptor.ModuleAssociation == ModuleAssociation.Required && !(this is Module))
                Module = Module.GetRoot(Model);
            KBObjectEvents.RaiseBeforeSave(this);
            Model.Store(this);
            MarkSaved();
            KBObjectEvents.RaiseAfterSave(this);
        }

        public virtual void Delete() { Model.Remove(this); KBObjectEvents.RaiseAfterDelete(this); }

        public IEnumerable<PropDefinition> GetPropertiesDefinition() { EnsureTypeDefinition(); return PropertiesDefinitions.All(DefinitionKey); }

        private static readonly HashSet<Type> extendedTypes = new HashSet<Type>();

        /// <summary>
        /// The first time an object of a kind is asked for a property definition, the kind's
        /// definition is built: the common properties, then what the kind adds.
        /// </summary>
        private void EnsureTypeDefinition()
        {
            lock (extendedTypes)
            {
                if (!extendedTypes.Add(GetType())) return;
            }
            var definition = new PropertiesDefinition(DefinitionKey);
            definition.Add(new PropDefinition("Name", typeof(string)));
            definition.Add(new PropDefinition("Description", typeof(string)));
            definition.Add(new PropDefinition("FullyQualifiedName", typeof(string)));
            ExtendObjectPropertyDefinition(definition);
            PropertiesDefinitions.Register(DefinitionKey, definition);
        }

        protected virtual void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition) { }

        public override PropDefinition GetPropertyDefinition(string name) { EnsureTypeDefinition(); return base.GetPropertyDefinition(name); }
        public override IEnumerable<PropDefinition> Definitions { get { EnsureTypeDefinition(); return base.Definitions; } }

        /// <summary>The name, description and qualified name are the object's own, read through its properties too.</summary>
        public override object GetPropertyValue(string name) =>
            name == "Name" ? Name : name == "Description" ? Description : name == "FullyQualifiedName" ? QualifiedNameString : base.GetPropertyValue(name);
        public void ResetProperty(string name) => ResetPropertyValue(name);
        public IEnumerable<EntityReference> GetReferencesTo() => Model.GetReferencesTo(this);

        internal virtual bool References(Entity entity) =>
            PropertyNames.Any(n => GetPropertyValue(n) is KBObjectReference r && r.Key.Equals(entity.Key)) || Parts.Any(p => p.References(entity));

        public static KBObject Get(KBModel model, EntityKey key) => model?.Objects.FirstOrDefault(o => o.Key.Equals(key));
        public static KBObject Get(KBModel model, Guid type, QualifiedName name) => model?.Objects.FirstOrDefault(o => o.Type == type && o.QualifiedName.Equals(name));
        public static EntityKey GetKey(KBModel model, Guid guid) => model?.Objects.FirstOrDefault(o => o.Type == guid)?.Key;

        public override string ToString() => QualifiedNameString;
    }

    /// <summary>The host's object events, fired through the event broker.</summary>
    public static class KBObjectEvents
    {
        internal static void RaiseBeforeSave(KBObject obj) =>
            Microsoft.Practices.CompositeUI.EventBroker.EventBroker.Instance.Fire("event://KnowledgeBase/BeforeSaveKBObject", obj.Model, new Jalnora.Architecture.Common.Events.KBObjectEventArgs(obj));
        internal static void RaiseAfterSave(KBObject obj) =>
            Microsoft.Practices.CompositeUI.EventBroker.EventBroker.Instance.Fire("event://KnowledgeBase/AfterSaveKBObject", obj.Model, new Jalnora.Architecture.Common.Events.KBObjectEventArgs(obj));
        internal static void RaiseAfterDelete(KBObject obj) =>
            Microsoft.Practices.CompositeUI.EventBroker.EventBroker.Instance.Fire("event://KnowledgeBase/AfterDeleteKBObject", obj.Model, new Jalnora.Architecture.Common.Events.KBObjectEventArgs(obj));
    }

    /// <summary>A part of an object (source, rules, variables, structure...).</summary>
    public abstract class KBObjectPart
    {
        protected KBObjectPart(KBObject kbObject) { KBObject = kbObject; }
        public KBObject KBObject { get; }
        public KBModel Model => KBObject.Model;
        internal virtual bool References(Entity entity) => false;
    }

    /// <summary>The parts an object has; a part is created the first time it is asked for.</summary>
    public class KBObjectPartCollection : IEnumerable<KBObjectPart>
    {
        private readonly KBObject owner;
        private readonly List<KBObjectPart> parts = new List<KBObjectPart>();
        internal KBObjectPartCollection(KBObject owner) { this.owner = owner; }

        public T Get<T>() where T : KBObjectPart
        {
            var part = parts.OfType<T>().FirstOrDefault();
            if (part == null)
            {
                part = (T)Activator.CreateInstance(typeof(T), owner);
                parts.Add(part);
            }
            return part;
        }

        public IEnumerator<KBObjectPart> GetEnumerator() => parts.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A module: a named folder of objects; the root module has no name.</summary>
    [System.Runtime.InteropServices.Guid("c88fffcd-b6f8-0000-8fec-00b5497e2117")]
    public partial class Module : KBObject
    {
        public Module(KBModel model) : base(model) { }
        public bool IsRoot => string.IsNullOrEmpty(Name) && Module == null;
        public new string QualifiedNameString => IsRoot ? "" : (Module == null || Module.IsRoot ? Name : Module.QualifiedNameString + "." + Name);

        public static Module GetRoot(KBModel model)
        {
            var root = model.Objects.OfType<Module>().FirstOrDefault(m => m.IsRoot);
            if (root == null)
            {
                root = new Module(model);
                model.Store(root);
            }
            return root;
        }

        public static Module Get(KBModel model, QualifiedName name) =>
            model.Objects.OfType<Module>().FirstOrDefault(m => !m.IsRoot && string.Equals(m.QualifiedNameString, name.ToString(), StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>A reference to an object, stored in a property.</summary>
    public partial class KBObjectReference
    {
        public static readonly KBObjectReference None = new KBObjectReference((KBObjectNameKey)null);
        public KBObjectReference(KBObjectNameKey nameKey) { NameKey = nameKey; }
        public KBObjectReference(KBObject obj) : this(new KBObjectNameKey(obj.Model, obj.Type, obj.QualifiedName)) { }
        public KBObjectNameKey NameKey { get; }
        public Guid Type => NameKey?.Type ?? Guid.Empty;
        public EntityKey Key => NameKey == null ? null : KBObject.Get(NameKey.Model, NameKey.Type, NameKey.Name)?.Key;
        public string GetFullQualifiedName(KBModel model) => NameKey?.Name.ToString();
        public KBObject GetObject(KBModel model) => NameKey == null ? null : KBObject.Get(model, NameKey.Type, NameKey.Name);
        public static bool IsNone(KBObjectReference reference) => reference == null || reference.NameKey == null;
        public override string ToString() => NameKey?.Name.ToString() ?? "(none)";
        // Two references are equal when they name the same object (or both name none).
        public override bool Equals(object obj) => obj is KBObjectReference other && Type == other.Type && string.Equals(ToString(), other.ToString(), StringComparison.OrdinalIgnoreCase);
        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(ToString());
        public static bool operator ==(KBObjectReference a, KBObjectReference b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(KBObjectReference a, KBObjectReference b) => !(a == b);
    }

    /// <summary>An object's type and qualified name in a model.</summary>
    public partial class KBObjectNameKey
    {
        public KBObjectNameKey(KBModel model, Guid type, QualifiedName name) { Model = model; Type = type; Name = name; }
        public KBModel Model { get; }
        public Guid Type { get; }
        public QualifiedName Name { get; }

        /// <summary>Parses "Type:Module.Name" or a plain qualified name of an object in the model.</summary>
        public static bool TryParse(string text, KBModel model, out KBObjectNameKey key)
        {
            key = null;
            if (string.IsNullOrEmpty(text) || model == null) return false;
            var name = new QualifiedName(text.Contains(":") ? text.Substring(text.IndexOf(':') + 1) : text);
            var obj = model.Objects.FirstOrDefault(o => o.QualifiedName.Equals(name));
            if (obj == null) return false;
            key = new KBObjectNameKey(model, obj.Type, name);
            return true;
        }
    }
}
