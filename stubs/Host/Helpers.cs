// Stand-in for the outside host IDE's SDK (helpers, packages, build, UI services, themes,
// languages): the members this project calls, doing plain real work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;

namespace Jalnora.Common.Helpers
{
    public static partial class Strings
    {
        /// <summary>"ObjectParameters" becomes "Object Parameters".</summary>
        public static string SplitCamelCase(string value) =>
            value == null ? null : Regex.Replace(value, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
        public static string RemoveWhitespace(string value) => value == null ? null : Regex.Replace(value, @"\s+", "");
        public static bool EqualsIgnoreCase(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }
}

namespace Jalnora.Genexus.Common
{
    public static partial class Strings
    {
        public static string SplitCamelCase(string value) => Jalnora.Common.Helpers.Strings.SplitCamelCase(value);
        public static bool EqualsIgnoreCase(string a, string b) => Jalnora.Common.Helpers.Strings.EqualsIgnoreCase(a, b);
    }

    public enum EnvironmentType { GeneXus, GeneXusServer, MSBuild }

    /// <summary>Facts about a knowledge base read from its properties.</summary>
    public static class KBPropertiesHelper
    {
        public static bool IsHostedKB(KnowledgeBase kb) => kb != null && kb.Properties.GetPropertyValue<bool>("IsHostedKB");
        public static bool IsLinkedKB(KnowledgeBase kb) => kb != null && kb.Properties.GetPropertyValue<bool>("IsLinkedKB");
    }
}

namespace Jalnora.Core
{
    /// <summary>How the host process runs: the start sets it.</summary>
    public static class Connector
    {
        public static EnvironmentType EnvironmentType { get; set; } = EnvironmentType.GeneXus;
    }
}

namespace Jalnora.Common.Helpers.IO
{
    /// <summary>Folders of the host installation: this process's folder and its Packages folder.</summary>
    public static class PathHelper
    {
        public static string StartupPath => AppDomain.CurrentDomain.BaseDirectory;
        public static string PackagesPath => Path.Combine(StartupPath, "Packages");
        public static string TemplatesPath => Path.Combine(StartupPath, "Templates");
    }

    /// <summary>A hidden feature is on when a flag file of that name is in the host folder.</summary>
    public static class HiddenFeatureFlag
    {
        public static bool GetFileFlag(string fileName) => File.Exists(Path.Combine(PathHelper.StartupPath, fileName));
    }
}

namespace Jalnora.Common.Helpers.Generics
{
    public static class TypeInformation
    {
        public static T GetAttribute<T>(Assembly assembly) where T : System.Attribute => assembly.GetCustomAttributes(typeof(T), false).OfType<T>().FirstOrDefault();
    }
}

namespace Jalnora.Common.Tracing
{
    /// <summary>The host's trace: lines go to standard error.</summary>
    public static class TraceManager
    {
        public static void Error(string message, Exception e) { Console.Error.WriteLine("trace error: " + message); }
    }
}

namespace Jalnora.Common.Framework
{
    /// <summary>The host's knowledge-base wide writer lock.</summary>
    public static class ReaderWriterLockFactory
    {
        private static readonly ReaderWriterLockSlim rwLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private sealed class Releaser : IDisposable { public void Dispose() { rwLock.ExitWriteLock(); } }
        public static IDisposable GetWriterLock() { rwLock.EnterWriteLock(); return new Releaser(); }
    }
}

namespace Jalnora.Common.Collections
{
    public interface IBaseCollection<T> : IEnumerable<T> { }
    public class BaseCollection<T> : List<T>, IBaseCollection<T> { }
}

namespace Jalnora.Common.Diagnostics
{
    /// <summary>A refused operation with its messages.</summary>
    public class ValidationException : Exception
    {
        public ValidationException(string message, OutputMessages messages) : base(message) { Messages = messages; }
        public OutputMessages Messages { get; }
        public string FullMessage => string.Join(Environment.NewLine, new[] { Message }.Concat(Messages.Select(m => m.Text)).Distinct());
    }
}

namespace Jalnora.Genexus.Common.Resolvers
{
    /// <summary>Finds the model and object a property bag belongs to.</summary>
    public static class ResolverHelper
    {
        public static KBModel GetModel(IPropertyBag properties)
        {
            object owner = (properties as PropertiesObject)?.Owner;
            switch (owner)
            {
                case KBModel model: return model;
                case KBObject obj: return obj.Model;
                case Jalnora.Genexus.Common.Entities.GxDataStore ds: return ds.Model;
                case Jalnora.Genexus.Common.Entities.GxGenerator g: return g.Model;
                case KnowledgeBase kb: return kb.DesignModel;
                default: return null;
            }
        }
        public static KBObject GetObject(IPropertyBag properties) => (properties as PropertiesObject)?.Owner as KBObject;
        public static readonly string[] NoDependencies = new string[0];
    }
}

namespace Jalnora.Common.Properties
{
    /// <summary>Keys of the registered property definitions, by the type they apply to.</summary>
    public static class DefinitionsHelper
    {
        public static string GetPropertiesDefinitionKey<T>() => typeof(T).Name;
    }

    /// <summary>Hides a property.</summary>
    public class InvisibleResolver : IVisibleResolver
    {
        public bool IsVisible(IPropertyBag properties) => false;
    }

    /// <summary>Stored property text.</summary>
    public class StringStorage
    {
        public StringStorage(string value) { Value = value; }
        public string Value { get; }
        public override string ToString() => Value;
    }

    /// <summary>Property text as the knowledge manager stores it.</summary>
    public class KMString
    {
        public KMString(string value) { Value = value; }
        public string Value { get; }
        public override string ToString() => Value;
    }

    /// <summary>The context a property's type converter works in: the object and its model.</summary>
    public class TypeDescriptorContext : ITypeDescriptorContext
    {
        public TypeDescriptorContext(object instance, KBModel model) { Instance = instance; Model = model; }
        public KBModel Model { get; }
        public object Instance { get; }
        public IContainer Container => null;
        public PropertyDescriptor PropertyDescriptor => null;
        public void OnComponentChanged() { }
        public bool OnComponentChanging() => true;
        public object GetService(Type serviceType) => null;
    }

    public static partial class PropertyValueStrings
    {
        public static string ToText(object value) => value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public partial class PropertiesObject
    {
        /// <summary>The properties of this bag, as the host lists them: those set and those its definitions give.</summary>
        public IEnumerable<Property> Properties => PropertyNames.Union(Definitions.Select(d => d.Name), StringComparer.OrdinalIgnoreCase)
            .Select(n => new Property(n, GetPropertyValue(n), IsPropertyDefault(n))).ToList();
        public string GetPropertyValueString(string name) => PropertyValueStrings.ToText(GetPropertyValue(name));
    }
}

namespace Jalnora.Architecture.Common.Objects
{
    /// <summary>Converts stored text into an object reference in the context's model.</summary>
    public class KBObjectReferenceConverter : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            KBModel model = (context as TypeDescriptorContext)?.Model;
            return KBObjectNameKey.TryParse(value?.ToString(), model, out KBObjectNameKey key) ? new KBObjectReference(key) : KBObjectReference.None;
        }
    }

    /// <summary>Freezing, branching and activating versions.</summary>
    public static class KBVersionHelper
    {
        public static KBVersion FreezeModel(string name, string description, KBVersion version)
        {
            var frozen = version.KB.AddVersion(name, version);
            frozen.IsFrozen = true;
            return frozen;
        }

        public static KBVersion BranchModel(string name, string description, KBVersion parent, bool copyEnvironments)
        {
            var branch = parent.KB.AddVersion(name, parent);
            if (copyEnvironments)
                foreach (var env in parent.Environments) branch.AddEnvironment(env.Name);
            return branch;
        }

        public static void SetAsActive(KBVersion version) { version.KB.ActiveVersion = version; }
    }

    public partial class ExportOptions
    {
        public bool IncludeUntranslatedMessages { get; set; } = true;
        public bool IncludeGeneXusMessages { get; set; } = true;
    }

    public partial class ExportAction { }
}

namespace Jalnora.Architecture.Common.Packages
{
    public partial interface IGxPackage
    {
        Guid Id { get; }
        void Initialize(Jalnora.Architecture.Common.Services.IGxServiceProvider services);
    }

    /// <summary>The packages the host has loaded, and the object kinds it knows.</summary>
    public class PackageManager
    {
        public static readonly PackageManager Manager = new PackageManager();
        private readonly List<IGxPackage> packages = new List<IGxPackage>();
        public void Register(IGxPackage package) { if (!packages.Contains(package)) packages.Add(package); }
        public IGxPackage GetPackage(Guid id) => packages.FirstOrDefault(p => p.Id == id);

        public Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor GetKBObjectDescriptor(Guid type) => Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor.Get(type);
    }
}

namespace Jalnora.Layers.Framework
{
    public static class GeneralPackageManager
    {
        public static Jalnora.Architecture.Common.Packages.PackageManager Manager => Jalnora.Architecture.Common.Packages.PackageManager.Manager;
    }
}

namespace Jalnora.Genexus.Common.Services
{
    /// <summary>The host's build service (the code generator is not here): it records what it builds.</summary>
    public partial interface IBuildService
    {
        bool IsBuilding { get; }
        void Run(EntityKey objectKey);
    }

    /// <summary>The UI services of the host, when it runs with a UI.</summary>
    public static class GenexusUIServices
    {
        public static IBuildService Build { get; set; }
        public static bool IsBuildAvailable => Build != null;
    }

    [Flags]
    public enum BuildOptions { None = 0, CreateSources = 1, Force = 2, CreateSourcesAndForce = 3, Rule = 4 }

    /// <summary>The objects of a model that a build works on.</summary>
    public class DevelopmentWorkingSet
    {
        public DevelopmentWorkingSet(KBModel model) { Model = model; }
        public KBModel Model { get; }
    }

    public class BuildArgs
    {
        public BuildArgs(DevelopmentWorkingSet workingSet, BuildOptions options, IEnumerable<EntityKey> objects)
        {
            WorkingSet = workingSet; Options = options; Objects = objects.ToList();
        }
        public DevelopmentWorkingSet WorkingSet { get; }
        public BuildOptions Options { get; }
        public List<EntityKey> Objects { get; }
    }

    /// <summary>A build command: records the objects it builds and reports success.</summary>
    public class BuildCommand
    {
        public static readonly List<EntityKey> Built = new List<EntityKey>();
        private readonly BuildArgs args;
        public BuildCommand(BuildArgs args) { this.args = args; }
        public bool Do()
        {
            foreach (var key in args.Objects)
            {
                Built.Add(key);
                Console.WriteLine("built: " + (KBObject.Get(args.WorkingSet.Model.GetDesignModel(), key)?.QualifiedNameString ?? key.ToString()));
            }
            return true;
        }
    }

    public class BuildCommandFactory
    {
        public static readonly BuildCommandFactory Factory = new BuildCommandFactory();
        public BuildCommand Create(BuildArgs args) => new BuildCommand(args);
    }
}

namespace Jalnora.Architecture.UI.Framework.Services
{
    /// <summary>The host's UI environment: feedback dialogs and opened folders are written to the output.</summary>
    public class UIEnvironment
    {
        public Guid StartFeedbackDialog(string text) { Console.WriteLine(text); return Guid.NewGuid(); }
        public void EndFeedbackDialog(Guid key) { }

        /// <summary>Shows a folder in the system's file browser (here: says which folder).</summary>
        public void OpenFolder(string path) { Console.WriteLine("open folder: " + path); }
    }

    /// <summary>The commands packages register; executing one runs its handler when it is enabled.</summary>
    public class CommandDispatcher
    {
        private readonly Dictionary<CommandKey, (Func<bool> Execute, Func<bool> IsEnabled)> commands = new Dictionary<CommandKey, (Func<bool>, Func<bool>)>();

        public void Register(CommandKey key, Func<bool> execute, Func<bool> isEnabled)
        {
            commands[key] = (execute, isEnabled ?? (() => true));
        }

        public CommandKey Find(string name) => commands.Keys.FirstOrDefault(k => string.Equals(k.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>Runs the command; false when it is unknown, disabled or fails.</summary>
        public bool Dispatch(CommandKey key)
        {
            if (!commands.TryGetValue(key, out var command)) { Console.WriteLine("unknown command: " + key); return false; }
            if (!command.IsEnabled()) { Console.WriteLine("command disabled: " + key); return false; }
            return command.Execute();
        }
    }

    /// <summary>The nodes packages add to the model explorer.</summary>
    public class ModelExplorer
    {
        public List<Jalnora.Architecture.UI.Framework.ModelExplorer.Nodes.VirtualNode> Nodes { get; } = new List<Jalnora.Architecture.UI.Framework.ModelExplorer.Nodes.VirtualNode>();
        public void AddNode(Jalnora.Architecture.UI.Framework.ModelExplorer.Nodes.VirtualNode node) { Nodes.Add(node); }
    }

    public static class UIServices
    {
        public static UIEnvironment Environment { get; } = new UIEnvironment();
        public static CommandDispatcher CommandDispatcher { get; } = new CommandDispatcher();
        public static ModelExplorer ModelExplorer { get; } = new ModelExplorer();
    }
}

namespace Jalnora.Architecture.UI.Framework.ModelExplorer.Nodes
{
    /// <summary>A node of the model explorer that a package provides: it shows its Data in the property grid.</summary>
    public abstract class VirtualNode
    {
        public abstract object Data { get; }
        public abstract bool GetContextMenu(out Guid package, out string key);
    }
}

namespace Jalnora.Common.Framework.Commands
{
    /// <summary>A command of a package: the package id and the command name.</summary>
    public partial class CommandKey
    {
        public CommandKey(Guid package, string name) { Package = package; Name = name; }
        public Guid Package { get; }
        public string Name { get; }
        public override bool Equals(object obj) => obj is CommandKey k && k.Package == Package && k.Name == Name;
        public override int GetHashCode() => Package.GetHashCode() ^ (Name ?? "").GetHashCode();
        public override string ToString() => Name;
    }
}

namespace Jalnora.Genexus.Common.CustomTypes
{
    public partial class LanguageReference
    {
        public LanguageReference(EntityKey key, string name) { ObjKey = key; ObjName = name; }
        public LanguageReference(string name) { ObjName = name; }
        public EntityKey ObjKey { get; }
        public string ObjName { get; }
    }

    public partial class EnumValue
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
    }

    public partial class EnumValues
    {
        public List<EnumValue> Values { get; } = new List<EnumValue>();
    }

    public partial class DirectoryType
    {
        public DirectoryType(string location) { Location = location; }
        public string Location { get; }
        public override string ToString() => Location;
    }

    public static class RuleDefinition
    {
        public enum ParameterAccess { Input, Output, InputOutput }
    }

    /// <summary>Messages translated per language, cached per knowledge base.</summary>
    public static class TranslationCache
    {
        public static string GetTranslationFor(KnowledgeBase kb, int modelId, int languageId, string message)
        {
            foreach (var language in kb?.DesignModel?.Objects.OfType<Language>() ?? Enumerable.Empty<Language>())
                if (language.Id == languageId)
                    return language.LNGStructure.Translations.FirstOrDefault(t => t.MessageName == message)?.Text;
            return null;
        }
    }
}

namespace Jalnora.Genexus.Common.Parts
{
    /// <summary>One parameter of a parm rule.</summary>
    public class Parameter
    {
        public string Name { get; set; }
        public bool IsAttribute { get; set; }
        public object Object { get; set; }
        public CustomTypes.RuleDefinition.ParameterAccess Accessor { get; set; }
    }

    public class Signature
    {
        public List<Parameter> Parameters { get; } = new List<Parameter>();
    }

    /// <summary>The rules of an object as text, with the parm signatures the text declares.</summary>
    public partial class RulesPart : TextPart
    {
        private static readonly Regex Parm = new Regex(@"parm\s*\(([^)]*)\)\s*;", RegexOptions.IgnoreCase);
        public RulesPart(KBObject kbObject) : base(kbObject) { }

        public Jalnora.Common.Collections.IBaseCollection<Signature> Signatures
        {
            get
            {
                var result = new Jalnora.Common.Collections.BaseCollection<Signature>();
                foreach (Match m in Parm.Matches(Source ?? ""))
                {
                    var signature = new Signature();
                    foreach (string raw in m.Groups[1].Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string text = raw.Trim();
                        var access = CustomTypes.RuleDefinition.ParameterAccess.InputOutput;
                        foreach (var prefix in new[] { ("in:", CustomTypes.RuleDefinition.ParameterAccess.Input), ("out:", CustomTypes.RuleDefinition.ParameterAccess.Output), ("inout:", CustomTypes.RuleDefinition.ParameterAccess.InputOutput) })
                            if (text.StartsWith(prefix.Item1, StringComparison.OrdinalIgnoreCase)) { access = prefix.Item2; text = text.Substring(prefix.Item1.Length).Trim(); }
                        bool isVariable = text.StartsWith("&");
                        string name = text.TrimStart('&');
                        object typed = isVariable
                            ? (object)KBObject.Parts.Get<VariablesPart>().Variables.FirstOrDefault(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase))
                            : Objects.Attribute.Get(Model, name);
                        signature.Parameters.Add(new Parameter { Name = name, IsAttribute = !isVariable, Object = typed, Accessor = access });
                    }
                    result.Add(signature);
                }
                return result;
            }
        }
    }

    /// <summary>One translation of a message in a language.</summary>
    public class Translation
    {
        public enum MessageType { Valid, Invalid }
        public int MessageId { get; set; }
        public string MessageName { get; set; }
        public string Text { get; set; }
        public MessageType MsgType { get; set; }
    }

    public class LanguageStructurePart : KBObjectPart
    {
        public LanguageStructurePart(KBObject kbObject) : base(kbObject) { }
        public List<Translation> Translations { get; } = new List<Translation>();
    }
}

namespace Jalnora.Genexus.Common.Objects
{
    [System.Runtime.InteropServices.Guid("88313f43-5eb2-0000-0028-e8d9f5bf9588")]
    public partial class Language : KBObject
    {
        public Language(KBModel model) : base(model) { }
        public Jalnora.Genexus.Common.Parts.LanguageStructurePart LNGStructure => Parts.Get<Jalnora.Genexus.Common.Parts.LanguageStructurePart>();
        public static Language Get(KBModel model, string name) => model.Objects.OfType<Language>().FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
        public static IEnumerable<Language> GetAll(KBModel model) => model.Objects.OfType<Language>();
    }

    public partial class Transaction
    {
        public static IEnumerable<Transaction> GetAll(KBModel model) => model.Objects.OfType<Transaction>().ToList();
        public Jalnora.Genexus.Common.Parts.RulesPart Rules => Parts.Get<Jalnora.Genexus.Common.Parts.RulesPart>();
    }

    public partial class WebPanel
    {
        public Jalnora.Genexus.Common.Parts.RulesPart Rules => Parts.Get<Jalnora.Genexus.Common.Parts.RulesPart>();
    }

    public partial class Procedure
    {
        public Jalnora.Genexus.Common.Parts.RulesPart Rules => Parts.Get<Jalnora.Genexus.Common.Parts.RulesPart>();
        public Jalnora.Genexus.Common.Parts.SourcePart ProcedurePart => Parts.Get<Jalnora.Genexus.Common.Parts.SourcePart>();
    }

    /// <summary>A style of a theme, under an optional parent style.</summary>
    public partial class ThemeStyle
    {
        public ThemeStyle(ThemeStyleCollection styles, ThemeStyle parent) { Styles = styles; Parent = parent; }
        public ThemeStyleCollection Styles { get; }
        public ThemeStyle Parent { get; }
        public string Name { get; set; }
        public virtual string BaseClassName => Parent?.Name;
        public string GetFullName() => Parent == null ? Name : Parent.GetFullName() + "." + Name;
    }

    public class ClassThemeStyle : ThemeStyle { public ClassThemeStyle(ThemeStyleCollection styles, ThemeStyle parent) : base(styles, parent) { } }
    public class ElementThemeStyle : ThemeStyle { public ElementThemeStyle(ThemeStyleCollection styles, ThemeStyle parent) : base(styles, parent) { } }
    public class IdThemeStyle : ThemeStyle { public IdThemeStyle(ThemeStyleCollection styles, ThemeStyle parent) : base(styles, parent) { } }

    public class GxClassThemeStyle : ClassThemeStyle
    {
        private readonly string baseClassName;
        public GxClassThemeStyle(ThemeStyleCollection styles, ThemeStyle parent, string baseClassName) : base(styles, parent) { this.baseClassName = baseClassName; }
        public override string BaseClassName => baseClassName;
    }

    public partial class ThemeStyleCollection : List<ThemeStyle>
    {
        public ThemeStyle GetStyle(string name) => this.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public partial class Theme
    {
        public ThemeStyleCollection ThemeStyles { get; } = new ThemeStyleCollection();
    }
}

namespace Jalnora.Genexus.Common.Properties
{
    public static class BaseCSSClassThemeStyle
    {
        /// <summary>The responsive rule a style stands for: its full name.</summary>
        public static string GetResponsiveRuleId(ThemeStyle style) => style.GetFullName();
    }

    public static class JAVA
    {
        public const string AfterConnect_DisplayName = "After connect";
        public const string BeforeCommit_DisplayName = "Before commit";
    }

    public static class Theme
    {
        public const string ColorPalette_DisplayName = "Color palette";
    }

    public static partial class WBP
    {
        public const string Theme_DisplayName = "Theme";
    }
}
