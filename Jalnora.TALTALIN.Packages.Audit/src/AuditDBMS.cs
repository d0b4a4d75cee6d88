/*
 * Generates DBMS-specific audit SQL. It names triggers, builds create and drop statements for them
 * and builds quoted, qualified table and column names. It also loads initialization scripts and
 * turns transaction trigger conditions into SQL predicates. Subclasses supply the quote
 * characters, the current-time expressions, the new-row and old-row column references and the
 * actual CREATE TRIGGER text, and the base composes these. Table names come from the table itself,
 * unless a matching data view overrides them. They then pass through the Fixed* hooks and into the
 * static composer. Conditions are parsed with ANTLR, filtered to audited attributes, converted
 * node by node and joined.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using Jalnora.Common.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.K2BAudit.Entities;
using Settings = Jalnora.TALTALINAudit.Entities.Settings;

using LanviRa.Utils;
using static Jalnora.TALTALIN.Packages.Audit.TALTALINAuditHelpers;
using Jalnora.K2BAudit;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using System.Linq;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.Architecture.Common.Objects;

using Jalnora.Architecture.Common.Location;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public abstract class AuditDBMS
	{
		#region Public Properties
		public abstract string Name { get; }
		public abstract string Description { get; }
		public abstract DbmsType DbmsType { get; }
		public virtual ObjectDefinition AfterConnectProcedure { get { return CommonObjects.AfterConnectProcedure; } }
		public virtual ObjectDefinition BeforeCommitProcedure { get { return null; } }
		public virtual int? AdditionalHelpPageId { get { return null; } }
		public virtual bool AuditAndAnalyzerMustBeInSameDatabase { get { return false; } }
		public virtual string FixedAnalyzerDatabaseSchema { get { return null; } }
		public virtual bool SupportsActivityLog { get { return true; } }

		#endregion
		#region Public Methods

		public string AuditInitializationScript
		{
			// Both script paths are built from the install directory and Name, so each subclass's
			// Name must match a .sql file under InitializationScripts.
			get { return Path.Combine(Context.InstallDirectory, $"Packages\\LanviRa\\Audit\\InitializationScripts\\{Name}.sql"); }
		}

		public string ActivityLogInitializationScript
		{
			get { return Path.Combine(Context.InstallDirectory, $"Packages\\LanviRa\\Audit\\InitializationScripts\\{Name}-ActivityLog.sql"); }
		}

		public string GetServerDate(KBModel model)
		{
			// Chooses NowCodeUTC only when the model's audit settings set live-record timezone to
			// UTC; any other value uses NowCode.
			return (LiveRecordsTimezoneProperty.Instance.GetValue(Settings.Get(model)) == LiveRecordsTimeZones.UTC) ? NowCodeUTC : NowCode;
		}

		public abstract string NowCode { get;}
		public abstract string NowCodeUTC { get; }

		public static string GetAuditedSchema(KBModel model)
		{
			return DataStoreSchemaProperty.Instance.GetValue(LanviRa.Utils.KnowledgeBase.GetDefaultDataStore(model)?.Properties);
		}

		/// <summary>
		/// In the audited role, the analyzer tables live in the audit data store. In any other
		/// role they share the default data store.
		/// </summary>
		public static string GetAnalyzerSchema(KBModel model)
		{
			if (KnowledgeBaseRoleProperty.GetValue() != AuditKnowledgebaseRole.Audited)
				return DataStoreSchemaProperty.Instance.GetValue(LanviRa.Utils.KnowledgeBase.GetDefaultDataStore(model)?.Properties);
			else
				return DataStoreSchemaProperty.Instance.GetValue(LanviRa.Utils.KnowledgeBase.GetDataStore(model, Constants.AuditDataStoreName)?.Properties);
		}

		public string AnalyzerSchemaQualifier(KBModel model)
		{
			// Example: a schema " dbo " with the default separator yields "dbo."; a null or empty
			// schema yields an empty string, so callers can always prefix it.
			if (!string.IsNullOrEmpty(GetAnalyzerSchema(model)))
				return GetAnalyzerSchema(model).Trim() + NameItemsSeparator;
			return String.Empty;
		}

		public string AuditedSchemaQualifier(KBModel model)
		{
			if (!string.IsNullOrEmpty(GetAuditedSchema(model)))
				return GetAuditedSchema(model).Trim() + NameItemsSeparator;
			return String.Empty;
		}

		public string InitializatioScriptFileName
		{
			get { return Path.Combine(BasicObjects.ScriptsFileFullDirectory, "K2BauditInitializationCommands.sql"); }
		}

		public virtual bool CheckEnvironment()
		{
			return true;
		}

		/// <summary>
		/// Each operation reads its own per-table trigger-name property; an operation other than
		/// INS, UPD or DLT gives an empty string.
		/// </summary>
		public virtual string TriggerName(Table table, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES operation)
		{
			switch (operation)
			{
				case Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS:
					return InsertTriggerNameProperty.Instance.GetValue(table);
				case Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD:
					return UpdateTriggerNameProperty.Instance.GetValue(table);
				case Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.DLT:
					return DeleteTriggerNameProperty.Instance.GetValue(table);
				default:
					return "";
			}
		}

		public virtual string TriggerQualifiedName(Table table, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES operation)
		{
			// The base adds no qualification and returns exactly what TriggerName returns.
			return TriggerName(table, operation);
		}

		public virtual string CreateTriggerFileName(Table table, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES operation)
		{
			return CreateTriggerProcedureNameProperty.Instance.GetValue(table, "Create", operation, false) + ".sql";
		}

		public virtual string CreateTriggerStatement(
			string triggerName,
			Transaction transaction,
			Table table,
			Constants.AUDIT_PROC_DBMS_OPERATION_VALUES operation,
			string condition,
			AuditAttributeCollection auditAttributes)
		{
			// Fills the two flags for the abstract overload: one from the transaction's
			// unchanged-updates property, the other true only when the global
			// Settings.UnchangedAttributeLogging is CurrentValue.
			return CreateTriggerStatement(
				triggerName,
				transaction,
				table,
				operation,
				condition,
				AuditUnchangedUpdatesProperty.Instance.GetValue(transaction),
				Settings.UnchangedAttributeLogging == UnchangedAttributeLogging.CurrentValue,
				auditAttributes);
		}

		public abstract string CreateTriggerStatement(
			string triggerName,
			Transaction transaction,
			Table table,
			Constants.AUDIT_PROC_DBMS_OPERATION_VALUES operation,
			string condition,
			bool auditUnchangedUpdates,
			bool logUnchangedAttributes,
			AuditAttributeCollection auditAttributes);

		public virtual string DropTriggerFileName(Table table, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES operation)
		{
			return CreateTriggerProcedureNameProperty.Instance.GetValue(table, "Drop", operation, false) + ".sql";
		}

		public virtual string DropTriggerStatement(string triggerName, Table table)
		{
			return "DROP TRIGGER " + triggerName;
		}

		public virtual string Comment(string comment)
		{
			return "/* " + comment + " */";
		}

		public string GetUndelimitedTableName(Table table)
		{
			// Same resolution as the quoted form, but with empty quote strings, so the parts are
			// joined by the separator alone.
			return GetTableFullyQualifiedName(table, string.Empty, string.Empty);
		}

		public string GetTableFullyQualifiedName(Table table)
		{
			return GetTableFullyQualifiedName(table, QuoteStart, QuoteEnd);
		}

		public string GetTableFullyQualifiedName(Table table, string quoteStart, string quoteEnd)
		{
			string database, name, schema;

			// Raw parts are resolved first, then each goes through its Fixed* hook so a subclass
			// can adjust name, database or schema before they are composed.
			GetTableNameItems(table, out name, out database, out schema);
			name = FixedTableName(name);

			database = FixedDatabaseName(database);

			schema = FixedSchemaName(schema);
			return GetTableFullyQualifiedName(database, schema, name, NameItemsSeparator, SupportsSchema, quoteStart, quoteEnd);
		}

		public abstract string QuoteStart { get; }
		public abstract string QuoteEnd { get; }

		public virtual string FixedTableName(string name) { return name; }
		public virtual string FixedDatabaseName(string name) { return name; }
		public virtual string FixedSchemaName(string name) { return name; }

		/// <summary>
		/// Example with quotes "[" "]" and separator ".": database "DB" gives "[DB].[T]" and
		/// ignores the schema; no database plus schema "S" gives "[S].[T]"; a blank schema, or
		/// supportsSchema false, gives "[T]".
		/// </summary>
		public static string GetTableFullyQualifiedName(string database, string schema, string name, string nameItemsSeparator, bool supportsSchema, string quoteStart, string quoteEnd)
		{
			string tableName = string.Empty;
			if (!string.IsNullOrWhiteSpace(database))
			{
				tableName += quoteStart + database + quoteEnd + nameItemsSeparator;
				return tableName + quoteStart + name + quoteEnd;
			}

			if (!supportsSchema)
				return tableName + quoteStart + name + quoteEnd;

			if (!string.IsNullOrWhiteSpace(schema))
				tableName += quoteStart + schema + quoteEnd + nameItemsSeparator;
			return tableName + quoteStart + name + quoteEnd;
		}

		public void GetTableNameItems(Table table, out string name, out string database, out string schema)
		{
			GetTableNameItems(DbmsType, table, out name, out database, out schema);
		}

		public static void GetTableNameItems(DbmsType dbmsType, Table table, out string name, out string database, out string schema)
		{
			// The table name is cut to the model's maximum table-name length; for example a
			// 40-character name with a limit of 30 keeps its first 30 characters.
			int length = Math.Min(table.Name.Length,
				MaximumTableNameLength.Instance.GetValue(table.KB.DesignModel));

			name = table.Name.Substring(0, length);
			database = null;
			// Defaults: no database, and the schema of the context's default data store; these
			// stand unless a data view overrides them.
			schema = DataStoreSchemaProperty.Instance.GetValue(Context.DefaultDataStore.Properties);

			DataView dataView = GetDataView(table);

			if (dataView != null)
			{
				foreach (DataViewStructurePlatform structurePlatform in dataView.DataViewStructure.Platforms)
				{
					// Only the first platform whose Dbms matches this DBMS type and that uses an
					// external name counts; its LOC, SCHEMA and NAME replace all three parts, and
					// that NAME is not truncated.
					if (structurePlatform.Dbms == (int)dbmsType && UseExternalNameProperty.Instance.GetValue(structurePlatform.Properties))
					{
						database = structurePlatform.Properties.GetPropertyValue<string>("LOC");
						schema = structurePlatform.Properties.GetPropertyValue<string>("SCHEMA");
						name = structurePlatform.Properties.GetPropertyValue<string>("NAME");
						return;
					}
				}
			}
		}

		public static DataView GetDataView(Table table)
		{
			// Scans objects that reference this table as a used object and keeps only data views.
			foreach (EntityReference reference in table.GetReferencesTo(LinkType.UsedObject))
			{
				if (reference.From.Type != typeof(DataView).GUID)
					continue;

				DataView dataView = DataView.Get(table.Model, reference.From.Id);
				if (dataView == null)
					continue;
				KBObjectReference vertical = dataView.GetPropertyValue<KBObjectReference>("DVAssocTable");
				// A data view counts only if its DVAssocTable points back at this same table; the
				// first such view is returned, otherwise null.
				if (vertical == null || vertical.EntityKey.Id != table.Id)
					continue;

				return dataView;
			}
			return null;
		}

		public string GetDelimitedAttributeName(string attributeName)
		{
			return QuoteStart + attributeName + QuoteEnd;
		}

		public string GetDelimitedAttributeName(Attribute attribute)
		{
			return GetDelimitedAttributeName(GetColumnName(attribute));
		}

		public string GetColumnName(Attribute attribute)
		{
			// Column names are truncated to the model's maximum attribute-name length in the same
			// way as table names.
			int length = Math.Min(attribute.Name.Length,
				MaximumAttributeNameLength.Instance.GetValue(attribute.KB.DesignModel));
			return attribute.Name.Substring(0, length);
		}

		public string GetOldColumnName(Attribute attribute)
		{
			// Turns the truncated column name into the subclass's old-row reference.
			return GetOldName(GetColumnName(attribute));
		}

		public bool IsConnected
		{
			// Always true in this base.
			get { return true; }
		}

		public virtual string NameItemsSeparator { get { return "."; } }

		public virtual bool SupportsSchema { get { return true; } }

		public virtual string BatchDelimiter { get { return ";"; } }

		public void DelimitBatch(StreamWriter writer)
		{
			// A subclass returning a null delimiter makes this write nothing.
			if (BatchDelimiter != null)
				writer.WriteLine(BatchDelimiter);
		}

		public virtual bool CreateInitializationScript(SqlScriptBuilder dbConnection, Settings settings)
		{
			// Reads the whole script file; the settings argument is not used by this base
			// implementation.
			string script = File.ReadAllText(AuditInitializationScript);
			return RunScript(dbConnection, script);
		}

		public virtual bool InitializeActivityLog(SqlScriptBuilder dbConnection)
		{
			string script = File.ReadAllText(ActivityLogInitializationScript);
			return RunScript(dbConnection, script);
		}

		private bool RunScript(SqlScriptBuilder dbConnection, string spContent)
		{
			bool returnStatus = true;
			foreach (string statement in Statements(spContent))
			{
				// The call comes before the && so each statement is still added after an earlier
				// one fails; the overall result is false if any statement failed.
				returnStatus = AddStatement(statement, dbConnection) && returnStatus;
				// With a non-null delimiter, every statement is followed by its own delimiter
				// line.
				if (BatchDelimiter != null)
					dbConnection.AddLine(BatchDelimiter);
			}
			return returnStatus;
		}

		public IEnumerable<string> ActivityLogInitializationStatements()
		{
			return Statements(File.ReadAllText(ActivityLogInitializationScript));
		}

		private IEnumerable<string> Statements(string script)
		{
			// Each match yields the text before a "//" separator; text after the last separator is
			// not yielded.
			Match match = goRegex.Match(script);
			while (match.Success)
			{
				yield return match.Groups[1].Value;
				match = match.NextMatch();
			}
		}

		public virtual bool AddStatement(string statement, SqlScriptBuilder scriptBuilder)
		{
			// On failure, reports the last statement and the builder's error message, then returns
			// false so the caller can combine the results.
			if (!scriptBuilder.AddStatement(statement))
			{
				TALTALINOutput.Message("Statement:" + scriptBuilder.LastStatement);
				TALTALINOutput.Error(scriptBuilder.ErrorMessage);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Lazy match up to whitespace, "//" and optional whitespace; Singleline lets statements
		/// span lines. Example: "CREATE A\n//\nCREATE B\n//" yields "CREATE A" and "CREATE B". A
		/// separator not preceded by whitespace is not matched.
		/// </summary>
		static Regex goRegex = new Regex(@"(.+?)\s+//\s*",
			RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Multiline);

		public string GetConditions(Transaction trn, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES mode, TALTALINAuditHelpers.AuditAttributeCollection auditAttributes)
		{
			string conditions;
			Property<string> conditionsProperty;

			// No condition text for this mode means the trigger needs no WHERE-style condition,
			// and null is returned.
			conditions = CreateAuditTriggers.GetTriggerCondition(mode, trn, out conditionsProperty);
			if (string.IsNullOrEmpty(conditions))
				return null;

			// The parse tree's root holds one child per top-level condition. Each child is
			// converted separately; several results are joined with AND, each in parentheses.
			CommonTree tree = (new BooleanConditionsParser(new CommonTokenStream(new BooleanConditionsLexer(new ANTLRInputStream(new MemoryStream(System.Text.Encoding.Default.GetBytes(conditions))))))).startProg().Tree;
			List<string> convertedConditions = new List<string>();

			foreach (CommonTree commonTree in tree.Children)
			{
				// A top-level condition is kept only if every attribute it mentions is among the
				// audited attributes; others are skipped without any message.
				Func<string, bool> isAtt = attName => auditAttributes.GetNames().Any(tAtt => tAtt == attName);
				if (GetAttributeNamesInCondition(commonTree).All(isAtt))
				{
					try
					{
						string convertedCondition = GetConvertedCondition(commonTree, mode, auditAttributes);
						convertedConditions.Add(convertedCondition);
					}
					catch (Exception)
					{
						// A condition the converter cannot handle is reported as an error against
						// the transaction's condition property and left out, while the others are
						// still used.
						TALTALINOutput.Error(string.Format("Condition '{0}' in transaction '{1}' not supported in {2}", commonTree, trn.Name, Description), new KBObjectPropertyPosition(trn, conditionsProperty.Name), null);
					}
				}
			}
			if (convertedConditions.Count > 1)
				return "(" + string.Join(") AND (", convertedConditions.ToArray()) + ")";
			if (convertedConditions.Count > 0)
				return convertedConditions[0];
			// Null when every top-level condition was skipped or failed.
			return null;
		}

		public static IEnumerable<string> GetAttributeNamesInCondition(CommonTree tree)
		{
			// For attribute nodes the first child holds the attribute name; nodes without children
			// yield nothing.
			if (tree.Text == "A_ATT" || tree.Text == "A_NEW" || tree.Text == "A_OLD")
			{
				yield return ((ITree)tree.Children[0]).Text;
			}
			else if (tree.Children != null && tree.Text != "V_NUM" && tree.Text != "V_STRING")
			{
				foreach (CommonTree child in tree.Children)
				{
					foreach (string attributeName in GetAttributeNamesInCondition(child))
					{
						yield return attributeName;
					}
				}
			}
		}

		public virtual string GetConvertedCondition(ITree tree, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES mode, TALTALINAuditHelpers.AuditAttributeCollection auditAttributes)
		{
			// Node text is upper-cased, so operators and node kinds match regardless of case.
			string text = tree.Text.ToUpper();
			switch (text)
			{
				case "OR":
					return string.Format("{0} OR {1}", GetConvertedCondition(tree.GetChild(0), mode, auditAttributes), GetConvertedCondition(tree.GetChild(1), mode, auditAttributes));
				case "AND":
					return string.Format("{0} AND {1}", GetConvertedCondition(tree.GetChild(0), mode, auditAttributes), GetConvertedCondition(tree.GetChild(1), mode, auditAttributes));
				case "NOT":
					return string.Format("NOT {0}", GetConvertedCondition(tree.GetChild(0), mode, auditAttributes));
				case "=":
					return string.Format("{0} = {1}", GetConvertedCondition(tree.GetChild(0), mode, auditAttributes), GetConvertedCondition(tree.GetChild(1), mode, auditAttributes));
				case "<>":
					// Inequality is rendered as a negated equality, for example "NOT x = 1".
					return string.Format("NOT {0} = {1}", GetConvertedCondition(tree.GetChild(0), mode, auditAttributes), GetConvertedCondition(tree.GetChild(1), mode, auditAttributes));
				case ">":
					return string.Format("{0} > {1}", GetConvertedCondition(tree.GetChild(0), mode, auditAttributes), GetConvertedCondition(tree.GetChild(1), mode, auditAttributes));
				case "<":
					return string.Format("{0} < {1}", GetConvertedCondition(tree.GetChild(0), mode, auditAttributes), GetConvertedCondition(tree.GetChild(1), mode, auditAttributes));
				case ">=":
					return string.Format("{0} >= {1}", GetConvertedCondition(tree.GetChild(0), mode, auditAttributes), GetConvertedCondition(tree.GetChild(1), mode, auditAttributes));
				case "<=":
					return string.Format("{0} <= {1}", GetConvertedCondition(tree.GetChild(0), mode, auditAttributes), GetConvertedCondition(tree.GetChild(1), mode, auditAttributes));
				case "C_ISTRUE":
					// A true-check compares with 1, which matches booleans rendered as 1 and 0
					// below.
					return string.Format("{0} = 1", GetConvertedCondition(tree.GetChild(0), mode, auditAttributes));
				case "V_STRING":
					// Double quotes are swapped for SQL single quotes, so "abc" in double quotes
					// becomes 'abc'.
					return tree.GetChild(0).Text.Replace("\"", "'");
				case "V_NUM":
					return tree.GetChild(0).Text;
				case "V_BOOLEAN":
					if (tree.GetChild(0).Text.ToLower() == "true")
					{
						return "1";
					}
					return "0";
				case "A_ATT":
					// A bare attribute refers to the old row in delete triggers and to the new row
					// for insert and update.
					if (mode == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.DLT)
					{
						return GetOldName(auditAttributes.Get(tree.GetChild(0).Text).ExternalName);
					}
					return GetNewName(auditAttributes.Get(tree.GetChild(0).Text).ExternalName);
				case "A_NEW":
					return GetNewName(auditAttributes.Get(tree.GetChild(0).Text).ExternalName);
				case "A_OLD":
					return GetOldName(auditAttributes.Get(tree.GetChild(0).Text).ExternalName);
				case "(":
					// A parenthesis node emits "(" followed by its two converted children, the
					// second being the ")" node; for example children x = 1 and ")" give "(x =
					// 1)".
					return tree.Text + GetConvertedCondition(tree.GetChild(0), mode, auditAttributes) + GetConvertedCondition(tree.GetChild(1), mode, auditAttributes);
				case ")":
					return tree.Text;
			}
			// Any other node kind throws; GetConditions catches this and reports the condition as
			// unsupported.
			throw new Exception("Condition '" + tree.ToStringTree() + "' not supported in " + Description);
		}

		public string GeneratedForText
		{
			// Combines the DBMS description with the audit version constant.
			get { return "DBMS " + Description + ", K2B Audit (" + Constants.AuditFullVersionText + ")"; }
		}
		#endregion

		/// <summary>
		/// Subclasses map a column name to its reference in the new row or old row; condition
		/// conversion and GetOldColumnName depend on these two.
		/// </summary>
		public abstract string GetNewName(string name);
		public abstract string GetOldName(string name);
	}
}
