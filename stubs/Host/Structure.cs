// Stand-in for the outside host IDE's SDK (table structure, transaction-attribute properties,
// files, knowledge-base creation options): plain objects computed from the transactions.
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Structure;

namespace Jalnora.Genexus.Common.Parts.Structure
{
    /// <summary>The property bag of an attribute in a transaction level.</summary>
    public class TransactionAttributeProperties : PropertyManager
    {
        public TransactionAttributeProperties(TransactionAttribute attribute) : base(null, "TransactionAttributeProperties") { Owner = this; Attribute = attribute; }
        public TransactionAttribute Attribute { get; }
    }

}

namespace Jalnora.Genexus.Common.Parts
{
    /// <summary>An attribute a table stores: from the transaction level associated with the table.</summary>
    public class TableAttribute
    {
        public TableAttribute(Table table, TransactionAttribute attribute) { Table = table; TransactionAttribute = attribute; }
        public Table Table { get; }
        public TransactionAttribute TransactionAttribute { get; }
        public Jalnora.Genexus.Common.Objects.Attribute Attribute => TransactionAttribute.Attribute;
        public string Name => Attribute.Name;
        public bool IsKey => TransactionAttribute.IsKey;
        public bool IsNullable => !IsKey && TransactionAttribute.IsNullable;
    }

}

namespace Jalnora.Genexus.Common.Parts
{
    /// <summary>The attributes a table stores: those of the levels associated with it, not inferred.</summary>
    public class TableStructurePart
    {
        public TableStructurePart(Table table) { Table = table; }
        public Table Table { get; }
        public IEnumerable<TableAttribute> Attributes =>
            Table.AssociatedTransactions.SelectMany(t => t.Structure.GetLevels()).Where(l => l.AssociatedTable == Table)
                .SelectMany(l => l.Attributes).Where(a => !a.IsInferred)
                .GroupBy(a => a.Attribute).Select(g => new TableAttribute(Table, g.First()));
    }
}

namespace Jalnora.Genexus.Common.Objects
{
    public partial class TransactionAttribute
    {
        private TransactionAttributeProperties properties;
        public bool IsNullable { get; set; }
        public TransactionAttributeProperties Properties => properties ?? (properties = new TransactionAttributeProperties(this));
    }

    public partial class Table
    {
        public TableStructurePart TableStructure => new TableStructurePart(this);
        public IEnumerable<Transaction> AssociatedTransactions =>
            Model.Objects.OfType<Transaction>().Where(t => t.Structure.GetLevels().Any(l => l.AssociatedTable == this));

        /// <summary>The transaction whose first level the table is, else any associated one.</summary>
        public Transaction BestAssociatedTransaction =>
            AssociatedTransactions.FirstOrDefault(t => t.Structure.Root.AssociatedTable == this) ?? AssociatedTransactions.FirstOrDefault();
    }
}

namespace Jalnora.Genexus.Common.Wiki
{
    /// <summary>A file kept in the knowledge base (documentation and deployable files).</summary>
    [System.Runtime.InteropServices.Guid("a3a2c1f0-5d2e-4b7a-9c1e-0f1e2d3c4b06")]
    public partial class WikiFileKBObject : KBObject
    {
        public WikiFileKBObject(KBModel model) : base(model) { }
        public byte[] Content { get; set; } = new byte[0];
        public string FileName { get; set; }
    }
}

namespace Jalnora.Architecture.UI.Framework.Services
{
    /// <summary>What a new knowledge base is created with.</summary>
    public class CreateKBOptions
    {
        public string KBName { get; set; }
        public string KBPath { get; set; }
        public string Template { get; set; }
        public string Language { get; set; }
        public Jalnora.Architecture.Common.Objects.ConnectionInfo ConnectionInfo { get; } = new Jalnora.Architecture.Common.Objects.ConnectionInfo();
    }
}

namespace Jalnora.Common.Properties
{
    /// <summary>One property of a bag: its name, value and whether it still has its default.</summary>
    public class Property
    {
        public Property(string name, object value, bool isDefault) { Name = name; Value = value; IsDefault = isDefault; }
        public string Name { get; }
        public object Value { get; }
        public bool IsDefault { get; }
    }

    /// <summary>The property definitions an object holds of its own, besides the registered ones.</summary>
    public class PropDefinitionCollection
    {
        private readonly PropertiesObject owner;
        internal PropDefinitionCollection(PropertiesObject owner) { this.owner = owner; }
        public void Add(PropDefinition definition) => owner.AddDefinition(definition);
        public void Remove(string name) => owner.RemoveDefinition(name);
    }

    public partial class PropertiesObject
    {
        public PropDefinitionCollection PropDefinitionCollection => new PropDefinitionCollection(this);
        public void RemoveDefinition(string name) { local.Remove(name); }
        public Property GetProperty(string name) =>
            PropertyNames.Contains(name, StringComparer.OrdinalIgnoreCase) || GetPropertyDefinition(name) != null
                ? new Property(name, GetPropertyValue(name), IsPropertyDefault(name)) : null;
    }
}

