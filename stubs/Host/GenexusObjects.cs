// Stand-in for the outside host IDE's SDK (object kinds, parts, variables, data types): plain
// objects that hold what is written into them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;

namespace Jalnora.Genexus.Common
{
    /// <summary>The object kinds, by type id (the GUID of each stand-in class).</summary>
    public static partial class ObjClass
    {
        public static readonly Guid Attribute = typeof(Objects.Attribute).GUID;
        public static readonly Guid Transaction = typeof(Transaction).GUID;
        public static readonly Guid Table = typeof(Table).GUID;
        public static readonly Guid Procedure = typeof(Procedure).GUID;
        public static readonly Guid Domain = typeof(Domain).GUID;
        public static readonly Guid SDT = typeof(SDT).GUID;
        public static readonly Guid WebPanel = typeof(WebPanel).GUID;
        public static readonly Guid DataView = typeof(DataView).GUID;
        public static readonly Guid DataViewIndex = typeof(DataViewIndex).GUID;
        public static readonly Guid Group = typeof(Objects.Group).GUID;
        public static readonly Guid Image = typeof(Image).GUID;
        public static readonly Guid Theme = typeof(Theme).GUID;
    }

    /// <summary>Something with a data type.</summary>
    public partial interface ITypedObject
    {
        eDBType Type { get; set; }
        int Length { get; set; }
        int Decimals { get; set; }
        bool IsCollection { get; set; }
    }

    public interface IDomainTypedObject : ITypedObject { Domain DomainBasedOn { get; set; } }
    public interface IAttributeTypedObject : ITypedObject { Objects.Attribute AttributeBasedOn { get; set; } }

    /// <summary>A data type as text, such as "NUMERIC(10.2)" or "CHARACTER(20)".</summary>
    public class DataType
    {
        private static readonly Regex Pattern = new Regex(@"^\s*([A-Za-z0-9_]+)\s*(?:\(\s*(\d+)\s*(?:[.,]\s*(\d+)\s*)?\))?\s*$");
        private readonly ITypedObject typed;
        public DataType(ITypedObject typed) { this.typed = typed; }
        // The host's built-in object types (file, messages, XML reader...), kept by name.
        private static readonly string[] BuiltIn = { "File", "Messages", "XMLReader", "XMLWriter", "WebSession", "HttpResponse", "ExcelDocument", "Window" };
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<ITypedObject, string> builtInOf = new System.Runtime.CompilerServices.ConditionalWeakTable<ITypedObject, string>();

        public override string ToString()
        {
            if (typed is IDomainTypedObject d && d.DomainBasedOn != null) return d.DomainBasedOn.Name;
            if (typed is IAttributeTypedObject a && a.AttributeBasedOn != null) return a.AttributeBasedOn.Name;
            if (builtInOf.TryGetValue(typed, out string builtIn)) return builtIn;
            string text = typed.Type.ToString();
            if (typed.Length != 0)
                text += "(" + typed.Length + (typed.Decimals != 0 || typed.Type == eDBType.NUMERIC ? "." + typed.Decimals : "") + ")";
            return text;
        }

        /// <summary>
        /// Parses a data type into the object: a type name with its size, or the name of a domain
        /// or attribute the object is based on. Returns false when the text names nothing known.
        /// </summary>
        public static bool ParseInto(KBModel model, string text, ITypedObject typed)
        {
            if (string.IsNullOrWhiteSpace(text)) return false;
            string known = BuiltIn.FirstOrDefault(b => b.Equals(text.Trim(), StringComparison.OrdinalIgnoreCase));
            if (known != null)
            {
                builtInOf.Remove(typed);
                builtInOf.Add(typed, known);
                return true;
            }
            var m = Pattern.Match(text);
            if (m.Success && Enum.TryParse(m.Groups[1].Value, true, out eDBType type) && !int.TryParse(m.Groups[1].Value, out _))
            {
                typed.Type = type;
                typed.Length = m.Groups[2].Success ? int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) : 0;
                typed.Decimals = m.Groups[3].Success ? int.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture) : 0;
                return true;
            }
            var name = new QualifiedName(text.Trim());
            if (typed is IDomainTypedObject dt && KBObject.Get(model, ObjClass.Domain, name) is Domain domain)
            {
                dt.DomainBasedOn = domain;
                return true;
            }
            if (typed is IAttributeTypedObject at && KBObject.Get(model, ObjClass.Attribute, name) is Objects.Attribute attribute)
            {
                at.AttributeBasedOn = attribute;
                return true;
            }
            return false;
        }
    }

    /// <summary>A variable of an object; it keeps its own property bag.</summary>
    public partial class Variable : PropertiesObject, IDomainTypedObject, IAttributeTypedObject, IModelable
    {
        public KBModel Model => Part.Model;
        public int Id => Part.Variables.IndexOf(this) + 1;
        private Domain domain;
        private Objects.Attribute attribute;
        public Variable(VariablesPart part) { Part = part; DefinitionKey = "Variable"; Type = eDBType.NUMERIC; Length = 4; }
        public Variable(string name, VariablesPart part) : this(part) { Name = name; }

        public VariablesPart Part { get; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsStandard { get; set; }
        public eDBType Type { get; set; }
        public int Length { get; set; }
        public int Decimals { get; set; }
        public bool IsCollection { get; set; }

        public Domain DomainBasedOn
        {
            get => domain;
            set { domain = value; if (value != null) { attribute = null; Type = value.Type; Length = value.Length; Decimals = value.Decimals; } }
        }

        public Objects.Attribute AttributeBasedOn
        {
            get => attribute;
            set { attribute = value; if (value != null) { domain = null; Type = value.Type; Length = value.Length; Decimals = value.Decimals; } }
        }

        public void ResetProperty(string name) => ResetPropertyValue(name);
    }
}

namespace Jalnora.Genexus.Common.Parts
{
    /// <summary>The variables of an object.</summary>
    public partial class VariablesPart : KBObjectPart
    {
        public VariablesPart(KBObject kbObject) : base(kbObject) { }
        public List<Variable> Variables { get; } = new List<Variable>();
        public void Add(Variable variable) { Variables.Add(variable); }
        public void Remove(Variable variable) { Variables.Remove(variable); }
        public void Clear() { Variables.Clear(); }
    }

    /// <summary>A use of a variable in some part.</summary>
    public partial class VariableReference
    {
        public VariableReference(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>A part that can tell which variables its text uses.</summary>
    public interface IHasVariableReferences
    {
        IEnumerable<VariableReference> GetReferencedVariables();
    }

    /// <summary>A part that holds text (source, rules, conditions).</summary>
    public abstract class TextPart : KBObjectPart, IHasVariableReferences
    {
        private static readonly Regex VariableName = new Regex(@"&([A-Za-z_][A-Za-z0-9_]*)");
        protected TextPart(KBObject kbObject) : base(kbObject) { }
        public string Source { get; set; } = "";

        public IEnumerable<VariableReference> GetReferencedVariables() =>
            VariableName.Matches(Source ?? "").Cast<Match>().Select(m => m.Groups[1].Value)
                .Distinct(StringComparer.OrdinalIgnoreCase).Select(n => new VariableReference(n));
    }

    public partial class SourcePart : TextPart { public SourcePart(KBObject kbObject) : base(kbObject) { } }

    /// <summary>The structure of an SDT: a root level of items and sublevels.</summary>
    public partial class SDTStructurePart : KBObjectPart
    {
        public SDTStructurePart(KBObject kbObject) : base(kbObject) { Root = new SDT.SDTLevel(this) { Name = kbObject.Name }; }
        public SDT.SDTLevel Root { get; }
    }
}

namespace Jalnora.Genexus.Common.Parts.SDT
{
    /// <summary>An item or level of a structure.</summary>
    public interface IStructureItem
    {
        IEnumerable<T> GetAllItems<T>() where T : class;
    }

    /// <summary>An item of an SDT level; typed by a size or based on a domain.</summary>
    public partial class SDTItem : IStructureItem, IDomainTypedObject, IModelable
    {
        private Domain domain;
        public SDTItem(SDTStructurePart part) { Part = part; Type = eDBType.NUMERIC; Length = 4; }
        public SDTStructurePart Part { get; }
        public KBModel Model => Part.Model;
        public SDTLevel Parent { get; internal set; }
        public string Name { get; set; }
        public string FullName => Parent == null ? Name : Parent.FullName + "." + Name;
        public eDBType Type { get; set; }
        public int Length { get; set; }
        public int Decimals { get; set; }
        public bool IsCollection { get; set; }

        public Domain DomainBasedOn
        {
            get => domain;
            set { domain = value; if (value != null) { Type = value.Type; Length = value.Length; Decimals = value.Decimals; } }
        }

        public virtual IEnumerable<T> GetAllItems<T>() where T : class => Enumerable.Empty<T>();
    }

    /// <summary>A level of an SDT: a named list of items and sublevels.</summary>
    public partial class SDTLevel : SDTItem
    {
        public SDTLevel(SDTStructurePart part) : base(part) { }
        public string CollectionItemName { get; set; }
        public List<SDTItem> Items { get; } = new List<SDTItem>();
        public void AddItem(SDTItem item) { item.Parent = this; Items.Add(item); }
        public override IEnumerable<T> GetAllItems<T>() => Items.OfType<T>();
    }
}

namespace Jalnora.Genexus.Common.Objects
{
    /// <summary>An attribute: a named, typed column of the model.</summary>
    [Guid("adbb33c9-0906-4971-833c-998de27e0676")]
    [Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor("adbb33c9-0906-4971-833c-998de27e0676", "Attribute", "Attribute", Jalnora.Architecture.Common.ObjectTypeFlags.None)]
    public partial class Attribute : KBObject, ITypedObject
    {
        public Attribute(KBModel model) : base(model) { Type = eDBType.NUMERIC; Length = 4; }
        public eDBType Type { get; set; }
        public int Length { get; set; }
        public int Decimals { get; set; }
        public bool IsCollection { get; set; }
        public string Title { get => GetPropertyValue<string>("Title") ?? Description; set => SetPropertyValue("Title", value); }
        public string ColumnTitle { get => GetPropertyValue<string>("ColumnTitle") ?? Title; set => SetPropertyValue("ColumnTitle", value); }
        public string ContextualTitleProperty { get => GetPropertyValue<string>("ContextualTitle") ?? Title; set => SetPropertyValue("ContextualTitle", value); }
        public Guid Guid { get; set; } = Guid.NewGuid();
        public static Attribute Get(KBModel model, string name) => KBObject.Get(model, ObjClass.Attribute, new QualifiedName(name)) as Attribute;
    }

    /// <summary>A domain: a named data type, optionally with enumerated values.</summary>
    [Guid("00972a17-9975-449e-aab1-d26165d51393")]
    public partial class Domain : KBObject, ITypedObject
    {
        public Domain(KBModel model) : base(model) { Type = eDBType.NUMERIC; Length = 4; }
        public eDBType Type { get; set; }
        public int Length { get; set; }
        public int Decimals { get; set; }
        public bool IsCollection { get; set; }
        public static Domain Get(KBModel model, QualifiedName name) => KBObject.Get(model, ObjClass.Domain, name) as Domain;
        public static Domain Get(KBModel model, Guid guid) => model.Objects.OfType<Domain>().FirstOrDefault(d => d.Guid == guid);
        public Guid Guid { get; set; } = Guid.NewGuid();
    }

    [Guid("1db606f2-af09-4cf9-a3b5-b481519d28f6")]
    public partial class Transaction : KBObject
    {
        public Transaction(KBModel model) : base(model) { }
    }

    [Guid("857ca50e-7905-0000-0007-c5d9ff2975ec")]
    [Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor("857ca50e-7905-0000-0007-c5d9ff2975ec", "Table", "Table", Jalnora.Architecture.Common.ObjectTypeFlags.None)]
    public partial class Table : KBObject
    {
        public Table(KBModel model) : base(model) { }
    }

    [Guid("84a12160-f59b-4ad7-a683-ea4481ac23e9")]
    public partial class Procedure : KBObject
    {
        public Procedure(KBModel model) : base(model) { }
    }

    [Guid("c9584656-94b6-4ccd-890f-332d11fc2c25")]
    public partial class WebPanel : KBObject
    {
        public WebPanel(KBModel model) : base(model) { }
    }

    [Guid("447527b5-9210-4523-898b-5dccb17be60a")]
    public partial class SDT : KBObject
    {
        public SDT(KBModel model) : base(model) { }
        public SDTStructurePart SDTStructure => Parts.Get<SDTStructurePart>();
        public static SDT Get(KBModel model, QualifiedName name) => KBObject.Get(model, ObjClass.SDT, name) as SDT;
    }

    [Guid("c163e562-42c6-4158-ad83-5b21a14cf30e")]
    public partial class DataView : KBObject { public DataView(KBModel model) : base(model) { } }

    [Guid("6c1a3f4a-4d2c-4d0b-9a2e-b1d0f0c0a101")]
    public partial class DataViewIndex : KBObject { public DataViewIndex(KBModel model) : base(model) { } }

    [Guid("f79ba5b6-0b1c-4d9b-a6a5-2f6e3c1f0b02")]
    public partial class Group : KBObject { public Group(KBModel model) : base(model) { } }

    [Guid("d5b9b6a1-3f64-4cf0-9c5e-6b3a0c2d4e03")]
    public partial class Image : KBObject { public Image(KBModel model) : base(model) { } }

    [Guid("c804fdbe-7c05-4fca-b1b3-7c8b8b2d2e04")]
    public partial class Theme : KBObject { public Theme(KBModel model) : base(model) { } }

    /// <summary>A translatable message of the knowledge base.</summary>
    public partial class TranslationMessage : Entity
    {
        private static readonly Dictionary<KnowledgeBase, List<TranslationMessage>> all = new Dictionary<KnowledgeBase, List<TranslationMessage>>();
        public TranslationMessage(KnowledgeBase kb, string name) : base("TranslationMessage") { KB = kb; Name = name; }
        public KnowledgeBase KB { get; }
        public void Delete() { if (all.TryGetValue(KB, out var list)) list.Remove(this); }
        public static IEnumerable<TranslationMessage> GetAll(KnowledgeBase kb) => all.TryGetValue(kb, out var list) ? list.ToList() : new List<TranslationMessage>();
    }
}
