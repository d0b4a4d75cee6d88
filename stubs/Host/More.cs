// Stand-in for the outside host IDE's SDK (images, expression parser, transaction structure,
// events, packages, MSBuild tasks, knowledge manager): plain working versions of the called members.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;

namespace Jalnora.Architecture.Common.Objects
{
    /// <summary>Something that belongs to a model.</summary>
    public interface IModelable { KBModel Model { get; } }

    public partial class KBObjectReference
    {
        public EntityKey EntityKey => Key;
    }

    public abstract partial class KBObject
    {
        /// <summary>Objects whose properties refer to the given entity and style name.</summary>
        public static IEnumerable<EntityReference> GetPropertiesReferences(KBModel model, EntityKey key, ThemeStyle style) =>
            model.Objects.Where(o => o.PropertyNames.Any(n => o.GetPropertyValue(n) is KBObjectReference r && key.Equals(r.Key) || Equals(o.GetPropertyValue(n), style?.Name)))
                .Select(o => new EntityReference(o, KBObject.Get(model, key)));
    }
}

namespace Jalnora.Architecture.Common.Events
{
    public partial class KBObjectEventArgs
    {
        public KBObjectEventArgs(KBObject kbObject) { KBObject = kbObject; }
        public KBObject KBObject { get; }
    }
}

namespace Jalnora.Architecture.Common.Packages
{
    /// <summary>A package the host loads: it registers property definitions when initialized.</summary>
    public abstract partial class AbstractPackage : IGxPackage
    {
        public virtual Guid Id => GetType().GUID;
        public virtual string Name => GetType().Name;
        public virtual void Initialize(Jalnora.Architecture.Common.Services.IGxServiceProvider services) { }
        public void AddPropertiesDefinition(string key, PropertiesDefinition definition) => PropertiesDefinitions.Register(key, definition);

        /// <summary>Registers an object kind the package defines; the host then knows its descriptor.</summary>
        public void AddObjectType<T>() where T : KBObject => Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor.Get(typeof(T));
    }
}

namespace Jalnora.Architecture.Common.Services
{
    public interface IKnowledgeManagerService
    {
        bool Export(KBModel model, IEnumerable<KBObject> objects, string outputFile, ExportOptions options);
    }

    /// <summary>Exports objects to the stand-in's export XML, clones objects.</summary>
    public partial class KnowledgeManagerService : IKnowledgeManagerService
    {
        public bool Export(KBModel model, IEnumerable<KBObject> objects, string outputFile, ExportOptions options)
        {
            Jalnora.Host.KbXml.WriteExport(outputFile, objects);
            return true;
        }
        public bool Export(KBModel model, IEnumerable<KBObject> objects, IEnumerable<ExportAction> actions, string outputFile, ExportOptions options) => Export(model, objects, outputFile, options);
        public bool Export(KBModel model, IEnumerable<Entity> objects, IEnumerable<ExportAction> actions, string outputFile, ExportOptions options) => Export(model, objects.OfType<KBObject>(), outputFile, options);
        public bool Export(KBModel model, IEnumerable<EntityKey> objects, IEnumerable<ExportAction> actions, string outputFile, ExportOptions options) => Export(model, objects, outputFile, options);
        public bool Export(KBModel model, IEnumerable<EntityKey> objects, string outputFile, ExportOptions options) =>
            Export(model, objects.Select(k => KBObject.Get(model, k)).Where(o => o != null), outputFile, options);

        public KBObject Clone(KBObject kbObject) => Jalnora.Host.KbXml.Clone(kbObject);
    }

    /// <summary>
    /// Updates a module from the copy the host installs. The host's installed modules are not
    /// here, so no module's objects change: the answer, whether something changed, is false.
    /// </summary>
    public class ModuleManagerService
    {
        public bool Update(KBModel model, Module module, object options) => false;
    }

    public static class BLServices
    {
        public static KnowledgeManagerService KnowledgeManager { get; } = new KnowledgeManagerService();
        public static ModuleManagerService ModuleManager { get; } = new ModuleManagerService();
    }
}

namespace Jalnora.MsBuild.Common
{
    /// <summary>
    /// Base of the host's MSBuild tasks: KB is the knowledge base open in this process; output
    /// lines reach the build log while subscribed.
    /// </summary>
    public abstract partial class JalnoraTask : Microsoft.Build.Framework.ITask
    {
        private OutputForwarder forwarder;
        public Microsoft.Build.Framework.IBuildEngine BuildEngine { get; set; }
        public Microsoft.Build.Framework.ITaskHost HostObject { get; set; }
        public KnowledgeBase KB => KnowledgeBase.Current;

        protected void OutputSubscribe()
        {
            forwarder = new OutputForwarder(this);
            Jalnora.Architecture.Common.Services.CommonServices.Output.AddListener(Jalnora.Architecture.Common.Services.CommonServices.Output.SelectedOutput, forwarder);
        }

        protected void OutputUnsubscribe()
        {
            if (forwarder != null) Jalnora.Architecture.Common.Services.CommonServices.Output.RemoveListener(forwarder);
            forwarder = null;
        }

        private class OutputForwarder : IOutputTarget
        {
            private readonly JalnoraTask task;
            public OutputForwarder(JalnoraTask task) { this.task = task; }
            private void Log(string text, MessageLevel level)
            {
                var engine = task.BuildEngine;
                if (engine == null) return;
                if (level == MessageLevel.Error) engine.LogErrorEvent(new Microsoft.Build.Framework.BuildErrorEventArgs("", "", "", 0, 0, 0, 0, text, "", task.GetType().Name));
                else if (level == MessageLevel.Warning) engine.LogWarningEvent(new Microsoft.Build.Framework.BuildWarningEventArgs("", "", "", 0, 0, 0, 0, text, "", task.GetType().Name));
                else engine.LogMessageEvent(new Microsoft.Build.Framework.BuildMessageEventArgs(text, "", task.GetType().Name, Microsoft.Build.Framework.MessageImportance.High));
            }
            public void AddLine(string value) => Log(value, MessageLevel.Message);
            public void AddErrorLine(string value) => Log(value, MessageLevel.Error);
            public void AddWarningLine(string value) => Log(value, MessageLevel.Warning);
            public void StartSection(string sectionName) => Log(sectionName, MessageLevel.Message);
            public void EndSection(string sectionName, bool success) => Log(sectionName, MessageLevel.Message);
        }
    }
}

namespace Jalnora.Architecture.Language.Parser
{
    public partial interface ICodeDocumentInfoProvider { }

    public partial interface IVariablesProvider
    {
        IEnumerable<Variable> Variables { get; }
    }

    public partial interface ICodeDocument
    {
        T GetInfoProvider<T>() where T : class, ICodeDocumentInfoProvider;
        KBObject KBObject { get; }
    }

    /// <summary>What an expression is parsed as, and where its names are looked up.</summary>
    public partial class ParserInfo
    {
        public ParserInfo(KBModel model, ParserType type) { Model = model; Type = type; }
        public ParserInfo(KBObject kbObject, ParserType type) : this(kbObject?.Model, type) { KBObject = kbObject; }
        public KBModel Model { get; }
        public KBObject KBObject { get; }
        public ParserType Type { get; }
        public ICodeDocument CodeDocument { get; set; }
    }

    /// <summary>A place in a text: line and character, from 1.</summary>
    public partial class SourceCodePosition : IPosition
    {
        public SourceCodePosition(int line, int ch) { Line = line; Char = ch; }
        public int Line { get; }
        public int Char { get; }
    }

    /// <summary>
    /// The host's expression parser is not here. This stand-in checks only what needs no grammar:
    /// that the expression is not empty, balanced parentheses, closed quotes, that each
    /// &amp;variable is one the object defines, and the "&amp;variable = expression" form of an
    /// assignment. Attribute names, functions and operators are not checked.
    /// </summary>
    public partial class ParserManager
    {
        private static readonly Regex Token = new Regex(@"'[^']*'|""[^""]*""|&?[A-Za-z_][A-Za-z0-9_.]*|\d+(\.\d+)?|<=|>=|<>|[()=<>+\-*/,;]|\S");
        public OutputMessages Output { get; } = new OutputMessages();

        public bool Validate(ParserInfo info, string expression)
        {
            Output.Clear();
            string text = expression ?? "";
            if (text.Trim().Length == 0) return Error("The expression is empty.", 1, 1);
            int depth = 0;
            foreach (Match m in Token.Matches(text))
            {
                string t = m.Value;
                int line = text.Substring(0, m.Index).Count(c => c == '\n') + 1;
                int ch = m.Index - text.LastIndexOf('\n', Math.Max(m.Index - 1, 0)) ;
                if (t == "(") depth++;
                else if (t == ")" && --depth < 0) return Error("Unexpected ')'.", line, ch);
                else if ((t.StartsWith("'") && !t.EndsWith("'")) || t == "'" || t == "\"") return Error("Unterminated string.", line, ch);
                else if (t.StartsWith("&") && !VariableExists(info, t.Substring(1))) return Error("Variable '" + t + "' is not defined.", line, ch);
            }
            if (depth != 0) return Error("Missing ')'.", 1, text.Length);
            if (info.Type == ParserType.VariableAssignment && !Regex.IsMatch(text, @"^\s*&[A-Za-z_][A-Za-z0-9_]*\s*=[^=]"))
                return Error("An assignment must have the form '&variable = expression'.", 1, 1);
            return true;
        }

        private static bool VariableExists(ParserInfo info, string name)
        {
            var provider = info.CodeDocument?.GetInfoProvider<IVariablesProvider>();
            if (provider != null) return provider.Variables.Any(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));
            var obj = info.KBObject ?? info.CodeDocument?.KBObject;
            return obj == null || obj.Parts.Get<VariablesPart>().Variables.Any(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private bool Error(string text, int line, int ch)
        {
            Output.Add(new OutputError("src0001", text, MessageLevel.Error, new SourceCodePosition(line, ch)));
            return false;
        }
    }
}

namespace Jalnora.Common.Diagnostics
{
    public partial class OutputError
    {
        public string ErrorCode => Code;
        public IPosition Position => Positions.FirstOrDefault();
    }
}

namespace Jalnora.Genexus.Common
{
    /// <summary>A colour as hue (degrees), saturation and luminosity (0 to 1).</summary>
    public struct HSLColor
    {
        public double Hue;
        public double Saturation;
        public double Luminosity;

        public static explicit operator HSLColor(Color c)
        {
            double r = c.R / 255.0, g = c.G / 255.0, b = c.B / 255.0;
            double max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b)), d = max - min;
            var hsl = new HSLColor { Luminosity = (max + min) / 2 };
            if (d == 0) return hsl;
            hsl.Saturation = hsl.Luminosity > 0.5 ? d / (2 - max - min) : d / (max + min);
            double h = max == r ? (g - b) / d + (g < b ? 6 : 0) : max == g ? (b - r) / d + 2 : (r - g) / d + 4;
            hsl.Hue = h * 60;
            return hsl;
        }

        public static explicit operator Color(HSLColor hsl)
        {
            double s = Math.Max(0, Math.Min(1, hsl.Saturation)), l = Math.Max(0, Math.Min(1, hsl.Luminosity));
            double h = ((hsl.Hue % 360) + 360) % 360 / 360;
            if (s == 0) { int v = (int)Math.Round(l * 255); return Color.FromArgb(v, v, v); }
            double q = l < 0.5 ? l * (1 + s) : l + s - l * s, p = 2 * l - q;
            Func<double, int> channel = t =>
            {
                t = t < 0 ? t + 1 : t > 1 ? t - 1 : t;
                double v = t < 1.0 / 6 ? p + (q - p) * 6 * t : t < 0.5 ? q : t < 2.0 / 3 ? p + (q - p) * (2.0 / 3 - t) * 6 : p;
                return (int)Math.Round(v * 255);
            };
            return Color.FromArgb(channel(h + 1.0 / 3), channel(h), channel(h - 1.0 / 3));
        }
    }

    /// <summary>One picture of an image object, for a theme, language and density.</summary>
    public partial class ImageItem
    {
        public ImageItem(KBModel model) { Model = model; }
        public KBModel Model { get; }
        public Objects.SingleImage Image { get; set; }
        public KBObjectReference ThemeReference { get; set; }
        public KBObjectReference LanguageReference { get; set; }
        public string Density { get; set; }
        public string Options => Image?.GetPropertyValue<string>("DesignSystemOptions") ?? "";
        public ImageItem Clone() => new ImageItem(Model) { Image = Image, ThemeReference = ThemeReference, LanguageReference = LanguageReference, Density = Density };
    }

    /// <summary>Which theme and language an image item is for.</summary>
    public class ImageItemDescriptor
    {
        public ImageItemDescriptor(EntityKey theme, EntityKey language) { Theme = theme; Language = language; }
        public EntityKey Theme { get; }
        public EntityKey Language { get; }
    }
}

namespace Jalnora.Genexus.Common.Properties
{
    public static class SINGLEIMAGE
    {
        public static void SetOptions(Objects.SingleImage image, string options) => image.SetPropertyValue("DesignSystemOptions", options);
    }
}

namespace Jalnora.Genexus.Common.Objects
{
    /// <summary>A picture file with its own properties.</summary>
    public class SingleImage : PropertiesObject
    {
        private SingleImage(string path) { Path = path; }
        public string Path { get; }
        public static SingleImage FromFile(KBModel model, string path) => new SingleImage(path);
        public SingleImageData GetImage() => new SingleImageData(System.Drawing.Image.FromFile(Path));
        public void ResetProperty(string name) => ResetPropertyValue(name);
    }

    public class SingleImageData
    {
        public SingleImageData(System.Drawing.Image image) { Image = image; }
        public System.Drawing.Image Image { get; }
    }

    public class LocalizableImagePart : KBObjectPart
    {
        public LocalizableImagePart(KBObject kbObject) : base(kbObject) { }
        public List<ImageItem> Images { get; } = new List<ImageItem>();
    }

    public partial class Image
    {
        public LocalizableImagePart LocalizableImagePart => Parts.Get<LocalizableImagePart>();
        public ImageItem DefaultImageReference { get; set; }
        public ImageItemDescriptor GetDescriptorImageFor(EntityKey theme, EntityKey language) => new ImageItemDescriptor(theme, language);
        public ImageItem GetItem(ImageItemDescriptor descriptor) =>
            LocalizableImagePart.Images.FirstOrDefault(i => Equals(i.ThemeReference?.EntityKey, descriptor.Theme) && Equals(i.LanguageReference?.EntityKey, descriptor.Language));
        public ImageItem GetImageFor(EntityKey theme, EntityKey language, string density) =>
            LocalizableImagePart.Images.FirstOrDefault(i => Equals(i.ThemeReference?.EntityKey, theme) && Equals(i.LanguageReference?.EntityKey, language) && string.Equals(i.Density, density, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>An attribute as a transaction level holds it.</summary>
    public partial class TransactionAttribute
    {
        public TransactionAttribute(TransactionLevel level, Attribute attribute) { Level = level; Attribute = attribute; }
        public TransactionLevel Level { get; }
        public Attribute Attribute { get; }
        public bool IsKey { get; set; }
        public bool IsInferred { get; set; }
        public bool IsForeignKey { get; set; }
        public bool IsLocal => !IsInferred && !IsForeignKey;
    }

    /// <summary>A level of a transaction: its attributes and the table that stores them.</summary>
    public partial class TransactionLevel
    {
        public TransactionLevel(TransactionStructurePart structure, string name) { Structure = structure; Name = name; }
        public TransactionStructurePart Structure { get; }
        public string Name { get; set; }
        public Table AssociatedTable { get; set; }
        public List<TransactionAttribute> Attributes { get; } = new List<TransactionAttribute>();
        public List<TransactionLevel> Levels { get; } = new List<TransactionLevel>();
    }

    /// <summary>The structure of a transaction: its levels of attributes.</summary>
    public partial class TransactionStructurePart : KBObjectPart
    {
        public TransactionStructurePart(KBObject kbObject) : base(kbObject) { Root = new TransactionLevel(this, kbObject.Name); }
        public TransactionLevel Root { get; }
        public IEnumerable<TransactionLevel> GetLevels()
        {
            var pending = new Stack<TransactionLevel>(new[] { Root });
            while (pending.Count > 0)
            {
                var level = pending.Pop();
                yield return level;
                foreach (var child in Enumerable.Reverse(level.Levels)) pending.Push(child);
            }
        }
        public TransactionAttribute GetAttribute(Attribute attribute) => GetLevels().SelectMany(l => l.Attributes).FirstOrDefault(a => a.Attribute == attribute);
        internal override bool References(Entity entity) => GetLevels().SelectMany(l => l.Attributes).Any(a => a.Attribute == entity);
    }

    public partial class Transaction
    {
        public TransactionStructurePart Structure => Parts.Get<TransactionStructurePart>();
    }
}

namespace Jalnora.Packages.Patterns.Objects
{
    /// <summary>A pattern instance: generated objects that belong to a parent object.</summary>
    [System.Runtime.InteropServices.Guid("a51ced48-7bee-0001-ab12-04e9e32123d1")]
    public class PatternInstance : KBObject
    {
        public PatternInstance(KBModel model) : base(model) { }
        public KBObject KBObject => Parent;
    }
}
