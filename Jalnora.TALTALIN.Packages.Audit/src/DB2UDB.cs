/*
 * Generates the DB2 SQL that the audit package needs: naming and quoting rules, timestamp
 * expressions, a drop-trigger call, and the per-row CREATE OR REPLACE TRIGGER text.
 * CreateTriggerStatement writes the trigger into a local SourceBase in a fixed order: the header
 * with REFERENCING aliases, variable declarations, a call to the audit context procedure, an
 * XML-like audit string built one attribute at a time, and finally an INSERT into ALOAD. The n and
 * o aliases declared there must match GetNewName and GetOldName. Procedure names are qualified
 * with the analyzer schema only when one is set.
 */
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public class DB2UDB : AuditDBMS
	{
		/// <summary>
		/// Para la base de datos, el nombre del SP que deshabilita el trigger será [esquema del analizador].[nombre del DropTrigger].
		/// </summary>
		private string DropTriggerProcedureQualifiedName(KBModel model)
		{
			// When the analyzer schema is null or empty the bare name is returned; for example, a
			// schema of "AUD" gives "AUD.K2BAuditDropTrigger".
			string analyzerSchema = GetAnalyzerSchema(model);
			return string.IsNullOrEmpty(analyzerSchema) ? "K2BAuditDropTrigger" : analyzerSchema + ".K2BAuditDropTrigger";
		}

		/// <summary>
		/// Para la base de datos, el nombre del SP que obtiene el contexto de auditoría será [esquema del analizador].[nombre del GetContext].
		/// </summary>
		private string GetAuditProcedureQualifiedName(KBModel model)
		{
			string analyzerSchema = GetAnalyzerSchema(model);
			return string.IsNullOrEmpty(analyzerSchema) ? "K2BAuditGetContext" : analyzerSchema + ".K2BAuditGetContext";
		}
		public override ObjectDefinition BeforeCommitProcedure
		{
			get
			{
				return CommonObjects.DB2UDBBeforeCommitProcedure;
			}
		}

		#region DBMS info
		public override string Name
		{
			get { return "DB2UDB"; }
		}

		public override string Description
		{
			get { return "DB2 Universal database"; }
		}

		public override DbmsType DbmsType
		{
			get { return DbmsType.DB2UDB; }
		}

		public override string QuoteStart
		{
			get { return "\""; }
		}

		public override string QuoteEnd
		{
			get { return "\""; }
		}

		public override string NowCode
		{
			get { return "current timestamp"; }
		}

		/// <summary>
		/// Converts local time to UTC by subtracting DB2's CURRENT TIMEZONE special register from
		/// CURRENT TIMESTAMP.
		/// </summary>
		public override string NowCodeUTC
		{
			get { return "current timestamp - current timezone"; }

		}

		public override bool SupportsSchema
		{
			get { return true; }
		}

		public override string NameItemsSeparator
		{
			get { return "."; }
		}

		/// <summary>
		/// Unlike the database and schema variants, this does not pass null through, so the name
		/// must be non-null.
		/// </summary>
		public override string FixedTableName(string name)
		{
			return name.ToUpper();
		}

		public override string FixedDatabaseName(string name)
		{
			return name == null ? null : name.ToUpper();
		}

		public override string FixedSchemaName(string name)
		{
			return name == null ? null : name.ToUpper();
		}
		#endregion

		#region Methods

		/// <summary>
		/// El nombre del objeto NEW en la sentencia del trigger (debe ser "n")
		/// </summary>
		public override string GetNewName(string name)
		{
			// The "n" prefix must match the "REFERENCING NEW AS n" clause that
			// CreateTriggerStatement emits, so the two have to change together.
			return "n." + name;
		}

		/// <summary>
		/// El nombre del objeto OLD en la sentencia del trigger (debe ser "o")
		/// </summary>
		public override string GetOldName(string name)
		{
			return "o." + name;
		}

		/// <summary>
		/// DB2 Universal -> CALL nombre.K2BAuditDropTrigger('nombre trigger')
		/// </summary>
		public override string DropTriggerStatement(string triggerName, Table table)
		{
			// The trigger name is inserted as a quoted literal with no escaping; for example,
			// "TRG1" gives CALL AUD.K2BAuditDropTrigger('TRG1').
			return "CALL " + DropTriggerProcedureQualifiedName(table.Model) + "('" + triggerName + "')";
		}

		/// <summary>
		/// El nombre del objeto calificado
		/// </summary>
		public override string TriggerQualifiedName(Table table, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES operation)
		{
			// Adds the audited-schema qualifier in front of the base class's trigger name.
			return AuditedSchemaQualifier(table.Model) + base.TriggerQualifiedName(table, operation);
		}
		#endregion

		public override bool SupportsActivityLog
		{
			get { return false; }
		}

		public override string CreateTriggerStatement(string triggerName, Transaction transaction, Table table, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES operation, string condition, bool auditUnchangedUpdates, bool logUnchangedAttributes, TALTALINAuditHelpers.AuditAttributeCollection auditAttributes)
		{
			// The placeholders are {0} the value expression, {1} the target type and {2} its
			// length. XMLTEXT and XMLSERIALIZE escape XML markup, and REPLACE then turns double
			// quotes into &quot;, because each value lands inside a double-quoted attribute.
			const string escapedValueFormat = "REPLACE(XMLSERIALIZE(XMLTEXT({0}) AS {1}({2})), '\"', '&quot;')";

			KBModel auditModel = transaction.Model;
			bool useUnitOfWork = AuditLUWProperty.Instance.GetValue();
			SourceBase auditSource = new SourceBase();

			// Create a trigger
			auditSource.AppendLine("CREATE OR REPLACE TRIGGER " + triggerName + " AFTER " + Constants.AuditProcOperationValues(operation) + " ON " + GetTableFullyQualifiedName(table));
			// Inserts see only the new row and deletes only the old row, so each operation
			// declares just the aliases it can use.
			if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS)
			{
				auditSource.AppendLine("REFERENCING NEW AS n");
			}
			else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD)
			{
				auditSource.AppendLine("REFERENCING NEW AS n OLD AS o");
			}
			else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.DLT)
			{
				auditSource.AppendLine("REFERENCING OLD AS o");
			}

			auditSource.AppendLine("FOR EACH ROW");
			auditSource.Indent();

			// The optional WHEN clause stops the trigger body from running for rows that fail the
			// condition.
			if (!string.IsNullOrEmpty(condition))
			{
				auditSource.AppendLine("WHEN (" + condition + ")");
			}

			auditSource.AppendLine("BEGIN ATOMIC");

			// The Changed flag is only needed for updates when unchanged updates must not be
			// logged.
			bool checkChanged = operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD && !auditUnchangedUpdates;
			if (checkChanged)
			{
				auditSource.AppendLine("DECLARE Changed SMALLINT;");
			}

			auditSource.AppendLine("DECLARE auditValue CLOB;");
			auditSource.AppendLine("DECLARE V_AppUser CHAR(50);");
			auditSource.AppendLine("DECLARE V_ClientAddress CHAR(50);");
			auditSource.AppendLine("DECLARE V_Tenant CHAR(50);");

			// The sentinel variables are declared only if some nullable date or timestamp
			// attribute will use them in NVL.
			bool anyNullableDate = AnyNullableDate(auditAttributes);
			if (anyNullableDate)
			{
				auditSource.AppendLine("DECLARE EmptyDate DATE;");
			}
			bool anyNullableDateTime = AnyNullableDateTime(auditAttributes);
			if (anyNullableDateTime)
			{
				auditSource.AppendLine("DECLARE EmptyDateTime TIMESTAMP;");
			}

			// The context procedure fills the three variables that are later written to ALOAD.
			auditSource.AppendLine("CALL " + GetAuditProcedureQualifiedName(auditModel) + "(V_AppUser, V_ClientAddress, V_Tenant);");

			if (checkChanged)
			{
				auditSource.AppendLine("SET Changed = 0;");
			}
			auditSource.AppendLine("");

			// Deletes read the old row, so for DLT the variable named newValue actually holds
			// o.column.
			string rowAlias = (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS || operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD) ? "n" : "o";

			if (anyNullableDate)
			{
				auditSource.AppendLine("SET EmptyDate = DATE('0001-01-01');");
			}
			if (anyNullableDateTime)
			{
				auditSource.AppendLine("SET EmptyDateTime = TIMESTAMP('00010101000000');");
			}

			auditSource.AppendLine("SET auditValue = '<As V=\"1\">';");

			foreach (TALTALINAuditHelpers.AuditAttribute attribute in auditAttributes)
			{
				string newValue = rowAlias + "." + attribute.ExternalName;
				// A missing OldColumnName becomes an empty string in oldValue, but
				// changedCondition below uses the raw property.
				string oldValue = attribute.OldColumnName ?? string.Empty;
				string changedCondition;

				if (attribute.IsNullable)
				{
					string emptyValue;
					if (EnumUtils.IsNumericDataType(attribute.Datatype) || attribute.Datatype == eDBType.BOOLEAN)
					{
						emptyValue = "0";
					}
					else if (attribute.Datatype == eDBType.DATE)
					{
						emptyValue = "EmptyDate";
					}
					else if (attribute.Datatype == eDBType.DATETIME)
					{
						emptyValue = "EmptyDateTime";
					}
					else
					{
						emptyValue = "''";
					}

					newValue = "NVL(" + newValue + "," + emptyValue + ")";
					oldValue = "NVL(" + oldValue + "," + emptyValue + ")";
					// Example: a nullable numeric column PRICE on an update gives "NVL(n.PRICE, 0)
					// != NVL(<OldColumnName>, 0)", so NULL and 0 count as equal.
					changedCondition = "NVL(" + rowAlias + "." + attribute.ExternalName + ", " + emptyValue + ") != NVL(" + attribute.OldColumnName + ", " + emptyValue + ")";
				}
				else
				{
					changedCondition = rowAlias + "." + attribute.ExternalName + " != " + attribute.OldColumnName;
				}

				if (EnumUtils.IsStringDataType(attribute.Datatype))
				{
					string valueType;
					int valueTypeMaxLen;
					if (attribute.Datatype == eDBType.CHARACTER)
					{
						// CHARACTER values are fixed-length and padded, so rtrim strips the
						// trailing blanks before serializing. They are capped at 255, VARCHAR at
						// 32672, and other string types go to CLOB.
						valueTypeMaxLen = 255;
						valueType = "VARCHAR";
						newValue = "rtrim(" + newValue + ")";
						oldValue = "rtrim(" + oldValue + ")";
					}
					else if (attribute.Datatype == eDBType.VARCHAR)
					{
						valueTypeMaxLen = 32672;
						valueType = "VARCHAR";
					}
					else
					{
						valueTypeMaxLen = int.MaxValue;
						valueType = "CLOB";
					}

					newValue = string.Format(escapedValueFormat, newValue, valueType, valueTypeMaxLen);
					oldValue = string.Format(escapedValueFormat, oldValue, valueType, valueTypeMaxLen);
				}
				else
				{
					// Values that are not strings are cast with VARCHAR() and are not XML-escaped.
					newValue = "VARCHAR(" + newValue + ")";
					oldValue = "VARCHAR(" + oldValue + ")";
				}

				// Key attributes are always logged, whether or not they changed: inserts write C,
				// updates and deletes write O from the row alias.
				if (attribute.IsKey)
				{
					if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS)
					{
						auditSource.AppendLine("SET auditValue = auditValue || '<A N=\"" + attribute.Name + "\" K=\"T\" C=\"' || " + newValue + " || '\"/>';");
					}
					else
					{
						auditSource.AppendLine("SET auditValue = auditValue || '<A N=\"" + attribute.Name + "\" K=\"T\" O=\"' || " + newValue + " || '\"/>';");
					}
				}
				else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS)
				{
					auditSource.AppendLine("SET auditValue = auditValue || '<A N=\"" + attribute.Name + "\" C=\"' || " + newValue + " || '\"/>';");
				}
				else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD)
				{
					// With logUnchangedAttributes, the element and its O value are always written
					// and only C depends on a change. Without it, the whole element is skipped
					// when the value is unchanged.
					if (logUnchangedAttributes)
					{
						auditSource.AppendLine("SET auditValue = auditValue || '<A N=\"" + attribute.Name + "\" O=\"' || " + oldValue + " || '\"';");
						auditSource.AppendLine("IF " + changedCondition + " THEN");
						auditSource.Indent();
					}
					else
					{
						auditSource.AppendLine("IF " + changedCondition + " THEN");
						auditSource.Indent();
						auditSource.AppendLine("SET auditValue = auditValue || '<A N=\"" + attribute.Name + "\" O=\"' || " + oldValue + " || '\"';");
					}

					// Any changed attribute sets Changed, which later decides whether the row is
					// inserted.
					if (!auditUnchangedUpdates)
					{
						auditSource.AppendLine("SET Changed = 1;");
					}

					auditSource.AppendLine("SET auditValue = auditValue || ' C=\"' || " + newValue + " || '\"';");

					if (logUnchangedAttributes)
					{
						auditSource.AppendLine("END IF;");
						auditSource.Outdent();
						auditSource.AppendLine("SET auditValue = auditValue || '/>';");
					}
					else
					{
						auditSource.AppendLine("SET auditValue = auditValue || '/>';");
						auditSource.AppendLine("END IF;");
						auditSource.Outdent();
					}
				}
				else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.DLT)
				{
					auditSource.AppendLine("SET auditValue = auditValue || '<A N=\"" + attribute.Name + "\" O=\"' || " + newValue + " || '\"/>';");
				}
			}

			auditSource.AppendLine("SET auditValue = auditValue || '</As>';");

			// When checkChanged is set, an update where no audited attribute changed writes
			// nothing to ALOAD.
			if (checkChanged)
			{
				auditSource.AppendLine("IF Changed = 1 THEN");
				auditSource.Indent();
			}

			string unitOfWorkColumn;
			string unitOfWorkValue;
			// When the unit-of-work property is on, the ALOAD INSERT gets an extra ALUtlId column
			// filled by K2BAuditGetUnitOfWorkId. The operation enum is formatted by name, for
			// example 'UPD'.
			if (useUnitOfWork)
			{
				unitOfWorkColumn = ", ALUtlId";
				unitOfWorkValue = ", " + AnalyzerSchemaQualifier(auditModel) + "K2BAuditGetUnitOfWorkId()";
			}
			else
			{
				unitOfWorkColumn = unitOfWorkValue = string.Empty;
			}

			// Inserto en ALOAD
			auditSource.AppendLine(string.Format("INSERT INTO {0}{1}{2}ALOAD (AlDateTime, AlTenant, AlApplicationUser, AlOperation, AlEntity, AlTable, AlValue, ALCAppWS{3}, ALDBMSUser, ALCDBMSWS) VALUES ( {4}, V_Tenant, V_AppUser, '{5}', '{6}', '{7}', auditValue, V_ClientAddress{8}, SESSION_USER, CLIENT_HOST);",
				"<AnalyzerDB>", NameItemsSeparator, AnalyzerSchemaQualifier(auditModel), unitOfWorkColumn, GetServerDate(auditModel), operation, transaction.Name, table.Name, unitOfWorkValue));

			if (checkChanged)
			{
				// This closes the IF Changed block that was opened only when checkChanged is set.
				auditSource.AppendLine("END IF;");
				auditSource.Outdent();
			}

			// END closes BEGIN ATOMIC, and the Outdent pairs with the Indent after FOR EACH ROW.
			auditSource.AppendLine("END");
			auditSource.Outdent();
			return auditSource.Content;
		}

		private bool AnyNullableDate(TALTALINAuditHelpers.AuditAttributeCollection auditAttributes)
		{
			// Used only to decide whether the EmptyDate declaration and assignment are emitted; an
			// empty collection gives false.
			return auditAttributes.Any(x => x.IsNullable && x.Datatype == eDBType.DATE);
		}

		private bool AnyNullableDateTime(TALTALINAuditHelpers.AuditAttributeCollection auditAttributes)
		{
			return auditAttributes.Any(x => x.IsNullable && x.Datatype == eDBType.DATETIME);
		}
	}
}
