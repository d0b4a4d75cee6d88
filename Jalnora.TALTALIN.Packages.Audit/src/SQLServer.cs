/*
 * Supplies the SQL Server dialect for audit script generation: identifier quoting, the batch
 * delimiter, current-time expressions, trigger naming and T-SQL for dropping and creating audit
 * triggers. CreateInitializationScript grants VIEW SERVER STATE when the LUW property is on, then
 * adds whatever the base class writes. CreateTriggerStatement emits an AFTER trigger for one
 * operation. The trigger walks the inserted or deleted rows with a cursor, builds an XML-like
 * string of attribute values for each row, and inserts it into the aload table. The LUW property
 * is read in both methods: the transaction-id lookup it enables in the trigger relies on the grant
 * written by the initialization script.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Utils;
using CA = Jalnora.Architecture.Common;
using uGeneXus = Jalnora.Genexus.Common;
using static Jalnora.TALTALIN.Packages.Audit.TALTALINAuditHelpers;
using CAObjects = Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Architecture.Common.Services;
using Jalnora.K2BAudit.Entities;
using Settings = Jalnora.TALTALINAudit.Entities.Settings;

namespace Jalnora.TALTALIN.Packages.Audit
{
	/// <summary>
	/// SQL Server implementation of AuditDBMS; the base class combines these overrides into the
	/// scripts it builds.
	/// </summary>
	public class SQLServer : AuditDBMS
	{
		public override ObjectDefinition BeforeCommitProcedure
		{
			get { return CommonObjects.SQLServerBeforeCommitProcedure; }
		}

		public override string Name
		{
			get { return "SqlServer"; }
		}

		public override string Description { get { return "SQL Server"; } }

		public override uGeneXus.Entities.DbmsType DbmsType { get { return uGeneXus.Entities.DbmsType.SqlServer; } }

		/// <summary>
		/// Written on its own line after statements that must run as a separate batch, as
		/// CreateInitializationScript does after each grant.
		/// </summary>
		public override string BatchDelimiter { get { return "go"; } }

		public override string QuoteStart { get { return "["; } }

		public override string QuoteEnd { get { return "]"; } }

		public override string NowCode { get { return "SYSDATETIME()"; } }

		public override string NowCodeUTC { get { return "SYSUTCDATETIME()"; } }

		public override string GetNewName(string name)
		{
			return "@" + name;
		}

		public override string GetOldName(string name)
		{
			return "@old" + name;
		}

		/// <summary>
		/// The OBJECT_ID check with type 'TR' lets the script run whether or not the trigger exists
		/// yet.
		/// </summary>
		public override string DropTriggerStatement(string triggerName, Table table)
		{
			return string.Empty +
				   $"IF OBJECT_ID ('{triggerName}', 'TR') IS NOT NULL" + Environment.NewLine +
				   $"\tDROP TRIGGER {triggerName}";
		}

		/// <summary>
		/// Prefixes the base trigger name with the audited schema qualifier of the table's model.
		/// </summary>
		public override string TriggerQualifiedName(Table table, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES operation)
		{
			return this.AuditedSchemaQualifier(table.Model) + base.TriggerQualifiedName(table, operation);
		}

		public override bool CreateInitializationScript(SqlScriptBuilder sqlScriptBuilder, Settings settings)
		{
			// Accumulates the success of each AddStatement call; the Comment and AddLine calls do
			// not affect it.
			bool ok = true;

			if (AuditLUWProperty.Instance.GetValue())
			{
				// The following privilege specifies that the user can use T-SQL queries to return information about sessions 
				// and blocking in an instance of SQL Server Database Engine.
				string iisUser = Tools.IISUser();
				// When the IIS account cannot be found, a warning is raised and the grant is
				// written for the literal user [userName], to be edited by hand.
				if (iisUser == null)
				{
					TALTALINOutput.Warning("Could not identify the IIS user account used to run the application. You should execute the authorization statements in the Initialization Script for the right user.", null);
					sqlScriptBuilder.AddLine(Comment("Replace 'userName', in the following statement, with the appropriate user identifier for your installation."));
					sqlScriptBuilder.AddLine("USE master; GRANT VIEW SERVER STATE TO [userName]");
					sqlScriptBuilder.AddLine(BatchDelimiter);
				}
				else
				{
					sqlScriptBuilder.AddLine(Comment($"Replace '{iisUser}', in the following statement, with the appropriate user identifier for your installation."));
					ok &= AddStatement($"USE master; GRANT VIEW SERVER STATE TO [{iisUser}]", sqlScriptBuilder);
					sqlScriptBuilder.AddLine(BatchDelimiter);
				}
			}
			// The non-short-circuit & makes sure the base script is always appended, even if the
			// grant statement failed.
			return base.CreateInitializationScript(sqlScriptBuilder, settings) & ok;

		}

		public override string CreateTriggerStatement(
					string triggerName,
					Transaction transaction,
					Table table,
					Constants.AUDIT_PROC_DBMS_OPERATION_VALUES operation,
					string condition,
					bool auditUnchangedUpdates,
					bool logUnchangedAttributes,
					AuditAttributeCollection auditAttributes)
		{
			KBModel model = transaction.Model;
			SourceBase trigger = new SourceBase();

			// A model set to V14AndEarlier gets plain CREATE. Any other version gets CREATE OR
			// ALTER, so rerunning the script replaces an existing trigger.
			string createOrAlter = Settings.Get(model).SQLServerVersion == SQLServerVersions.V14AndEarlier ? string.Empty : " OR ALTER";

			trigger.AppendLine("CREATE" + createOrAlter + " TRIGGER " + triggerName + " ON " + this.GetTableFullyQualifiedName(table) + " AFTER " + Constants.AuditProcOperationValues(operation) + " AS");
			trigger.Indent();
			// @Changed exists only for updates that skip unchanged rows. The same condition guards
			// SET @Changed and the IF (@Changed = 1) block below, so all three must stay in sync.
			if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD && !auditUnchangedUpdates)
				trigger.AppendLine("DECLARE @Changed BIT;");
			trigger.AppendLine("DECLARE @auditValue VARCHAR(MAX); ");
			trigger.AppendLine("DECLARE @dbmsUser CHARACTER(100); ");
			trigger.AppendLine("DECLARE @userName varchar(60);");
			trigger.AppendLine("DECLARE @ip varchar(60);");
			trigger.AppendLine("DECLARE @tenant varchar(60);");
			trigger.AppendLine("DECLARE @utlID BIGINT; ");
			trigger.AppendLine("");

			//External variables to hold values.
			foreach (AuditAttribute auditAttribute in auditAttributes)
			{
				string attributeType;
				uGeneXus.eDBType type = auditAttribute.Datatype;

				// Numeric types become NUMERIC(precision,scale), e.g. 10 and 2 give NUMERIC(10,2).
				// Other unmapped types use the enum name, e.g. CHARACTER with precision 20 gives
				// CHARACTER(20).
				switch (type)
				{
					case uGeneXus.eDBType.DATE:
					case uGeneXus.eDBType.DATETIME:
						attributeType = "DATETIME";
						break;
					case uGeneXus.eDBType.LONGVARCHAR:
						attributeType = "VARCHAR(MAX)";
						break;
					case uGeneXus.eDBType.BOOLEAN:
						attributeType = "BIT";
						break;
					// Auto-Genererated key -> GUID in SQL-Server
					case uGeneXus.eDBType.GUID:
						attributeType = "UNIQUEIDENTIFIER";
						break;
					default:
						if (EnumUtils.IsNumericDataType(type))
							attributeType = string.Format("NUMERIC({0},{1})", auditAttribute.Precision, auditAttribute.Scale);
						else
							attributeType = string.Format("{0}({1})", auditAttribute.Datatype, auditAttribute.Precision);
						break;
				}

				//Variables for new values in case of create or update.
				if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS || operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD)
					trigger.AppendLine("DECLARE @" + auditAttribute.ExternalName + " " + attributeType + ";");

				//Variables for old values in case of update or delete.
				if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD || operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.DLT)
					trigger.AppendLine("DECLARE " + auditAttribute.OldColumnName + " " + attributeType + ";");
			}

			// Inserts and updates iterate over inserted and deletes over deleted. Each row touched
			// by a multi-row statement therefore gets its own audit record.
			if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS || operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD)
				trigger.AppendLine("DECLARE insRegs CURSOR FOR SELECT " + auditAttributes.GetCommaSeparatedExternalNamesList() + " FROM inserted;");
			else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.DLT)
				trigger.AppendLine("DECLARE delRegs CURSOR FOR SELECT " + auditAttributes.GetCommaSeparatedExternalNamesList() + " FROM deleted;");

			// The procedure returns the application user, IP and tenant through OUTPUT parameters.
			trigger.AppendLine("EXEC [dbo].[K2BParseContextInfo] @userName = @userName OUTPUT, @ip = @ip OUTPUT, @tenant = @tenant OUTPUT");
			trigger.AppendLine("SET @dbmsUser = SUSER_NAME(); ");

			// Reading sys.dm_tran_current_transaction is what needs the VIEW SERVER STATE grant
			// from CreateInitializationScript. Without the LUW property, @utlID stays NULL.
			if (AuditLUWProperty.Instance.GetValue())
				trigger.AppendLine("SELECT @utlID = transaction_id FROM sys.dm_tran_current_transaction; ");
			trigger.AppendLine("");

			//Get new values in case of create or update, old values in case of delete.
			if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS || operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD)
			{
				trigger.AppendLine("OPEN insRegs");
				trigger.AppendLine("FETCH NEXT FROM insRegs INTO " + auditAttributes.GetCommaSeparatedPrefixedExternalNamesList("@") + ";");
			}
			else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.DLT)
			{
				trigger.AppendLine("OPEN delRegs");
				trigger.AppendLine("FETCH NEXT FROM delRegs INTO " + String.Join(", ", auditAttributes.GetOldNames()) + ";");
			}
			// The FETCH target lists must list variables in the same order as the cursor's SELECT
			// columns.
			trigger.AppendLine("WHILE @@FETCH_STATUS = 0 BEGIN");
			trigger.Indent();

			//Get old values in case of update.
			if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD)
			{
				// For updates, the old values are read from deleted by matching every key column
				// against the fetched new values, e.g. "CustId = @CustId and OrderId = @OrderId".
				StringBuilder externalUpdateNames = new StringBuilder();
				StringBuilder externalUpdateConditions = new StringBuilder();

				foreach (AuditAttribute attribute in auditAttributes)
				{
					externalUpdateNames.Append(attribute.OldColumnName + " = " + attribute.ExternalName + ", ");
					if (attribute.IsKey)
						externalUpdateConditions.Append(attribute.ExternalName + " = @" + attribute.ExternalName + " and ");
				}
				// Strips the trailing ", " (2 chars) and " and " (5 chars). This presumes at least
				// one attribute and one key attribute; otherwise Remove gets a negative start and
				// throws ArgumentOutOfRangeException.
				externalUpdateNames.Remove(externalUpdateNames.Length - 2, 2);
				externalUpdateConditions.Remove(externalUpdateConditions.Length - 5, 5);
				trigger.AppendLine("SELECT " + externalUpdateNames.ToString() + " FROM deleted WHERE " + externalUpdateConditions.ToString() + ";");
			}

			// The optional condition wraps building the value and the insert; its END is emitted
			// after the insert, before the next FETCH.
			if (!string.IsNullOrEmpty(condition))
			{
				trigger.AppendLine("IF " + condition + " BEGIN");
				trigger.Indent();
			}

			if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD && !auditUnchangedUpdates)
				trigger.AppendLine("SET @Changed = 0;");

			trigger.AppendLine("SET @auditValue = '<As V=\"1\">';");

			//Add comparing values
			foreach (AuditAttribute auditAttribute in auditAttributes)
			{
				string newValue = "@" + auditAttribute.ExternalName;
				string oldValue = auditAttribute.OldColumnName;
				string equalsOperation;
				uGeneXus.eDBType type = auditAttribute.Datatype;

				// Nullable values are wrapped so that concatenation never yields NULL. Because
				// NULL is replaced by the same default on both sides, a nullable numeric going
				// from NULL to 0 is not seen as a change.
				if (auditAttribute.IsNullable)
				{
					string nullValue;
					if (EnumUtils.IsNumericDataType(type))
						nullValue = "0";
					else if (type == uGeneXus.eDBType.GUID)
						nullValue = "'00000000-0000-0000-0000-000000000000'";
					else
						nullValue = "''";

					newValue = "IsNull(" + newValue + ", " + nullValue + ")";
					oldValue = "IsNull(" + oldValue + ", " + nullValue + ")";
					equalsOperation = "COALESCE(@" + auditAttribute.ExternalName + ", " + nullValue + ") != COALESCE(" + auditAttribute.OldColumnName + ", " + nullValue + ")";
				}
				else
				{
					equalsOperation = "@" + auditAttribute.ExternalName + " != " + auditAttribute.OldColumnName;
				}

				// CHARACTER values are right-trimmed. Every string is passed through FOR XML
				// PATH('') to escape &, < and >. Double quotes become &quot; because the value is
				// placed inside a double-quoted attribute.
				if (EnumUtils.IsStringDataType(type))
				{
					if (type == uGeneXus.eDBType.CHARACTER)
					{
						newValue = "rtrim(" + newValue + ")";
						oldValue = "rtrim(" + oldValue + ")";
					}
					newValue = "REPLACE((Select " + newValue + " FOR XML PATH('')), '\"', '&quot;')";
					oldValue = "REPLACE((Select " + oldValue + " FOR XML PATH('')), '\"', '&quot;')";
				}
				else if (type == uGeneXus.eDBType.GUID)
				{
					newValue = "Convert(varchar(36)," + newValue + ")";
					oldValue = "Convert(varchar(36)," + oldValue + ")";
				}
				else
				{
					newValue = "Convert(varchar," + newValue + ")";
					oldValue = "Convert(varchar," + oldValue + ")";
				}

				// Key attributes are written as single elements flagged K="T". On update the key
				// is matched between old and new rows, so the new value is logged under O.
				if (auditAttribute.IsKey)
				{
					if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS)
						trigger.AppendLine("SET @auditValue = @auditValue + '<A N=\"" + auditAttribute.Name + "\" K=\"T\" C=\"' + " + newValue + " + '\"/>';");
					else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.DLT)
						trigger.AppendLine("SET @auditValue = @auditValue + '<A N=\"" + auditAttribute.Name + "\" K=\"T\" O=\"' + " + oldValue + " + '\"/>';");
					else
						trigger.AppendLine("SET @auditValue = @auditValue + '<A N=\"" + auditAttribute.Name + "\" K=\"T\" O=\"' + " + newValue + " + '\"/>';");
				}
				else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS)
				{
					trigger.AppendLine("SET @auditValue = @auditValue + '<A N=\"" + auditAttribute.Name + "\" C=\"' + " + newValue + " + '\"/>';");
				}
				else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD)
				{
					// With logUnchangedAttributes, every attribute gets its O value and only
					// changed ones add C. Otherwise the whole element appears only when the value
					// changed, e.g. <A N="Qty" O="1" C="2"/>.
					if (logUnchangedAttributes)
					{
						trigger.AppendLine("SET @auditValue = @auditValue + '<A N=\"" + auditAttribute.Name + "\" O=\"' + " + oldValue + " + '\"';");
						trigger.AppendLine("IF " + equalsOperation + " BEGIN");
						trigger.Indent();
					}
					else
					{
						trigger.AppendLine("IF " + equalsOperation + " BEGIN");
						trigger.Indent();
						trigger.AppendLine("SET @auditValue = @auditValue + '<A N=\"" + auditAttribute.Name + "\" O=\"' + " + oldValue + " + '\"';");
					}

					// @Changed is set inside the IF branch, so it becomes 1 only if some non-key
					// attribute differs.
					if (!auditUnchangedUpdates)
						trigger.AppendLine("SET @Changed = 1;");

					trigger.AppendLine("SET @auditValue = @auditValue + ' C=\"' + " + newValue + " + '\"';");

					if (logUnchangedAttributes)
					{
						trigger.AppendLine("END");
						trigger.Outdent();
						trigger.AppendLine("SET @auditValue = @auditValue + '/>';");
					}
					else
					{
						trigger.AppendLine("SET @auditValue = @auditValue + '/>';");
						trigger.AppendLine("END");
						trigger.Outdent();
					}
				}
				else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.DLT)
				{
					trigger.AppendLine("SET @auditValue = @auditValue + '<A N=\"" + auditAttribute.Name + "\" O=\"' + " + oldValue + " + '\"/>';");
				}
			}

			trigger.AppendLine("SET @auditValue = @auditValue + '</As>';");

			// When unchanged updates are not audited, a row whose non-key attributes are all equal
			// writes no aload record.
			if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD && !auditUnchangedUpdates)
			{
				trigger.AppendLine("IF (@Changed = 1) BEGIN");
				trigger.Indent();
			}

			// An empty schema gives [<AnalyzerDB>]..aload, which lets SQL Server resolve the
			// default schema. A non-empty one is right-trimmed before use.
			string analyzerSchema = GetAnalyzerSchema(model);
			if (string.IsNullOrEmpty(analyzerSchema))
				analyzerSchema = string.Empty;
			else
				analyzerSchema = analyzerSchema.TrimEnd();

			// The operation enum is formatted by name into ALOperation, and the transaction and
			// table names fill ALEntity and ALTable.
			trigger.AppendLine(string.Format(@"INSERT INTO [{0}].{1}.aload (ALDateTime, ALApplicationUser, ALCAPPWS, ALTenant, ALDBMSUser, ALOperation, ALEntity, ALTable, ALValue, ALUTLID) " +
															   "Values ({2}, @userName, @ip, @tenant, @dbmsUser, '{3}', '{4}', '{5}', @auditValue, @utlID);", "<AnalyzerDB>", analyzerSchema, GetServerDate(model), operation, transaction.Name, table.Name));

			if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD && !auditUnchangedUpdates)
			{
				trigger.AppendLine("END");
				trigger.Outdent();
			}

			if (!string.IsNullOrEmpty(condition))
			{
				trigger.AppendLine("END");
				trigger.Outdent();
			}

			// Advances the cursor at the end of each iteration; when no rows remain,
			// @@FETCH_STATUS becomes nonzero and the loop ends.
			if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS || operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD)
				trigger.AppendLine("FETCH NEXT FROM insRegs INTO " + auditAttributes.GetCommaSeparatedPrefixedExternalNamesList("@") + ";");
			else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.DLT)
				trigger.AppendLine("FETCH NEXT FROM delRegs INTO " + String.Join(", ", auditAttributes.GetOldNames()) + ";");

			trigger.AppendLine("END");
			trigger.Outdent();

			// Closing and deallocating releases the cursor name so the trigger can declare it
			// again on its next firing.
			if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS || operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD)
				trigger.AppendLine("CLOSE insRegs; DEALLOCATE insRegs;");
			else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.DLT)
				trigger.AppendLine("CLOSE delRegs; DEALLOCATE delRegs;");

			return trigger.Content;
		}
	}
}
