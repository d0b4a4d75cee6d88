// Stand-in for the outside host IDE's SDK (object kinds and the host events packages subscribe
// to): descriptors of object types, and the arguments of the build, impact-analysis and
// knowledge-base events.
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.Architecture.Common
{
    public enum ModuleAssociation { None, Optional, Required }

    [Flags]
    public enum ObjectTypeFlags { None = 0, Saveable = 1, Exportable = 2, Importable = 4, Deletable = 8 }
}

namespace Jalnora.Architecture.Common.Descriptors
{
    /// <summary>What the host knows of a kind of object; also the attribute that declares one.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class KBObjectDescriptor : System.Attribute
    {
        private static readonly Dictionary<Guid, KBObjectDescriptor> registry = new Dictionary<Guid, KBObjectDescriptor>();

        public KBObjectDescriptor(string id, string category, string name, ObjectTypeFlags flags)
        {
            Id = string.IsNullOrEmpty(id) ? Guid.Empty : new Guid(id);
            Category = category;
            Name = name;
            Flags = flags;
            ModuleAssociation = ModuleAssociation.Required;
        }

        public Guid Id { get; private set; }
        public string Category { get; }
        public string Name { get; private set; }
        public ObjectTypeFlags Flags { get; }
        public string Description { get; set; }
        public ModuleAssociation ModuleAssociation { get; set; }

        private static readonly string[] ModuleKinds = { "Procedure", "WebPanel", "Transaction", "SDT", "Domain", "DataView" };

        /// <summary>The descriptor of a kind of object: declared by its attribute, else a plain one.</summary>
        public static KBObjectDescriptor Get(Type type)
        {
            lock (registry)
            {
                if (!registry.TryGetValue(type.GUID, out var descriptor))
                {
                    descriptor = type.GetCustomAttributes(typeof(KBObjectDescriptor), false).OfType<KBObjectDescriptor>().FirstOrDefault()
                        ?? new KBObjectDescriptor(type.GUID.ToString(), type.Name, type.Name, ObjectTypeFlags.None);
                    descriptor.Id = type.GUID;
                    // Objects of the kinds that modules hold get one; the others (attributes, tables...) none.
                    if (descriptor.Flags == ObjectTypeFlags.None && descriptor.Category == descriptor.Name && !ModuleKinds.Contains(type.Name))
                        descriptor.ModuleAssociation = ModuleAssociation.None;
                    registry[type.GUID] = descriptor;
                }
                return descriptor;
            }
        }

        /// <summary>The descriptor of an object type the loaded assemblies define, or null.</summary>
        public static KBObjectDescriptor Get(Guid id)
        {
            lock (registry)
                if (registry.TryGetValue(id, out var known)) return known;
            Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(SafeTypes)
                .FirstOrDefault(t => typeof(KBObject).IsAssignableFrom(t) && !t.IsAbstract && t.GUID == id);
            return type == null ? null : Get(type);
        }

        private static IEnumerable<Type> SafeTypes(System.Reflection.Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
    }
}

namespace Jalnora.Architecture.Common.Events
{
    public class BuildEventArgs : EventArgs
    {
        public BuildEventArgs(KBModel designModel, KBModel targetModel, EntityKey mainObject) { DesignModel = designModel; TargetModel = targetModel; MainObject = mainObject; }
        public KBModel DesignModel { get; }
        public KBModel TargetModel { get; }
        public EntityKey MainObject { get; }
    }

    public class BuildResultEventArgs : EventArgs
    {
        public BuildResultEventArgs(KBModel designModel, bool result) { DesignModel = designModel; Result = result; }
        public KBModel DesignModel { get; }
        public bool Result { get; }
    }

    public enum AnalysisResult { ObjectsAreEqual, ObjectsDifferWithoutRedundancy, ObjectsDifferWithRedundancy, Error }

    /// <summary>One table the impact analysis found changed.</summary>
    public class ImpactAnalysisResult
    {
        public ImpactAnalysisResult(string tableName, bool isRedundancyProc) { TableName = tableName; IsRedundancyProc = isRedundancyProc; }
        public string TableName { get; }
        public bool IsRedundancyProc { get; }
    }

    public class ImpactAnalysisEventArgs : EventArgs
    {
        public ImpactAnalysisEventArgs(KnowledgeBase kb, AnalysisResult result, IEnumerable<ImpactAnalysisResult> items) { KB = kb; Result = result; Items = items.ToList(); }
        public KnowledgeBase KB { get; }
        public AnalysisResult Result { get; }
        public IList<ImpactAnalysisResult> Items { get; }
    }

    public class KBModelCancelEventArgs : EventArgs
    {
        public KBModelCancelEventArgs(KBModel model) { KBModel = model; }
        public KBModel KBModel { get; }
    }

    public class CopyModelEventArgs : EventArgs
    {
        public CopyModelEventArgs(KnowledgeBase kb, KBModel fromModel, KBModel toModel) { KB = kb; FromModel = fromModel; ToModel = toModel; }
        public KnowledgeBase KB { get; }
        public KBModel FromModel { get; }
        public KBModel ToModel { get; }
    }

    public class KBEventArgs : EventArgs
    {
        public KBEventArgs(KnowledgeBase kb) { KB = kb; }
        public KnowledgeBase KB { get; }
    }
}

namespace Jalnora.Architecture.BL.Framework.Packages
{
    /// <summary>A package with business logic: the host hands it its events.</summary>
    public interface IGxPackageBL { }
}

namespace Jalnora.Genexus.Common.CustomTypes
{
    /// <summary>The DBMS of an environment's data source.</summary>
    public class DbmsCustomType
    {
        public int Dbms { get; }
        public override string ToString() => ((Jalnora.Genexus.Common.Entities.DbmsType)Dbms).ToString();
    }

    /// <summary>The language an environment generates.</summary>
    public class GeneratedLanguage
    {
        public LanguageDefinition Definition { get; }
        public override string ToString() => Definition.Name;

        public class LanguageDefinition
        {
            public int Identifier { get; }
            public string Name { get; }
        }
    }

    /// <summary>The kind of user interface an environment generates.</summary>
    public class UserInterfaceType
    {
        public UserInterfaceType(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() => Name;
    }
}
