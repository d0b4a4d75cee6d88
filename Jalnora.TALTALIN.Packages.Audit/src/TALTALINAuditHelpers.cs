using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Structure;

namespace Jalnora.TALTALIN.Packages.Audit
{
	/// <summary>
	/// The attributes of a table that its audit triggers record.
	/// </summary>
	public static class TALTALINAuditHelpers
	{
		/// <summary>
		/// Types whose values cannot be written into the audit log as text.
		/// </summary>
		private static readonly eDBType[] NotAuditableTypes = { eDBType.BLOB, eDBType.BINARY, eDBType.GEOGRAPHY, eDBType.GEOPOINT, eDBType.GEOLINE, eDBType.GEOPOLYGON };

		/// <summary>
		/// An attribute of a transaction can be audited when the table stores it (it is not
		/// inferred from another table) and its type can be logged.
		/// </summary>
		public static bool AuditableAttribute(TransactionAttribute attribute)
		{
			return !attribute.IsInferred && !NotAuditableTypes.Contains(attribute.Attribute.Type);
		}

		/// <summary>
		/// The stored attributes of the table, as the transaction's level for that table holds
		/// them: keys always; the other auditable ones when their audit flag is on. Attributes the
		/// transaction does not reference are added when the settings audit all attributes.
		/// </summary>
		public static AuditAttributeCollection GetAuditableAttributes(Transaction trn, Table table)
		{
			AuditAttributeCollection result = new AuditAttributeCollection();
			TransactionLevel level = trn.Structure.GetLevels().FirstOrDefault(l => l.AssociatedTable == table);
			foreach (TransactionAttribute attribute in level?.Attributes ?? Enumerable.Empty<TransactionAttribute>())
			{
				if (attribute.IsKey || (AuditableAttribute(attribute) && AuditAttributeProperty.Instance.GetValue(attribute.Properties)))
					result.Add(new AuditAttribute(new TableAttribute(table, attribute)));
			}
			if (AuditNotReferencedAttributesProperty.AuditAllS(Jalnora.TALTALINAudit.Entities.Settings.Instance))
			{
				foreach (TableAttribute stored in table.TableStructure.Attributes)
				{
					if (result.Get(stored.Attribute.Name) == null && !NotAuditableTypes.Contains(stored.Attribute.Type))
						result.Add(new AuditAttribute(stored));
				}
			}
			return result;
		}

		/// <summary>
		/// An audited column: its attribute and the names the trigger uses for the new and old values.
		/// </summary>
		public class AuditAttribute
		{
			private readonly TableAttribute m_tableAttribute;

			public AuditAttribute(TableAttribute tableAttribute)
			{
				m_tableAttribute = tableAttribute;
			}

			public TableAttribute TableAttribute { get { return m_tableAttribute; } }
			public Jalnora.Genexus.Common.Objects.Attribute Attribute { get { return m_tableAttribute.Attribute; } }
			public string Name { get { return Attribute.Name; } }
			public string ExternalName { get { return Context.AuditDBMS.GetColumnName(Attribute); } }
			public string OldColumnName { get { return Context.AuditDBMS.GetOldColumnName(Attribute); } }
			public eDBType Datatype { get { return Attribute.Type; } }
			public int Precision { get { return Attribute.Length; } }
			public int Scale { get { return Attribute.Decimals; } }
			public bool IsKey { get { return m_tableAttribute.IsKey; } }
			public bool IsNullable { get { return m_tableAttribute.IsNullable; } }
		}

		public class AuditAttributeCollection : List<AuditAttribute>
		{
			public AuditAttribute Get(string name)
			{
				return this.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
			}

			public IEnumerable<string> GetNames()
			{
				return this.Select(x => x.Name);
			}

			public IEnumerable<string> GetOldNames()
			{
				return this.Select(x => x.OldColumnName);
			}

			public IEnumerable<TableAttribute> GetTableAttributes()
			{
				return this.Select(x => x.TableAttribute);
			}

			public string GetCommaSeparatedExternalNamesList()
			{
				return GetCommaSeparatedPrefixedExternalNamesList(string.Empty);
			}

			public string GetCommaSeparatedPrefixedExternalNamesList(string prefix)
			{
				return string.Join(", ", this.Select(x => prefix + x.ExternalName));
			}
		}
	}
}
