/*
 * Supplies the DB2 for IBM i SQL dialect to the audit generator: fixed identifiers, an unquoted
 * identifier style, "/" as the name separator, and generated text for dropping and creating
 * row-level audit triggers. CheckEnvironment validates the default datastore's database name and
 * appends it, and the audit datastore's name, to the library list property, saving the model when
 * the list changes. CreateTriggerStatement emits an AFTER trigger that builds an XML-like string
 * of column values in a CLOB variable and inserts one row into ALOAD. The tokens <AuditedDB> and
 * <AnalyzerDB> are left as literal placeholders in the returned SQL.
 */
using System;
using System.Text;
using System.Linq;
using System.Text.RegularExpressions;
using LanviRa.Utils;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public class DB2400 : AuditDBMS
	{
        public override string Name
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get{ return "DB2400";}
        }

        public override string Description
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get{ return "DB2 for iSeries";}
		}

        public override DbmsType DbmsType
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return DbmsType._DB2_AS400_NATIVE; }
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool CheckEnvironment()
		{
			// The base result is kept, but a missing default database name returns false at once
			// and skips every later check.
			bool retVal = base.CheckEnvironment();

			PropertiesObject properties = (PropertiesObject)LanviRa.Utils.Context.DefaultDataStore.Properties; 

			// Database Name.
			string dbName = properties.GetPropertyValue<string>("CS_DBNAME");
			// Only null is rejected here; any non-null value, however short, passes on to the
			// length check.
			if (dbName == null)
			{
				TALTALINOutput.Error("The value of Default datastore property '" + DS_DB2400.DatabaseName_DisplayName + "' must be specified.");
				return false;
			}
			else if (dbName.Length > 10)
			{
				// Over-long names only produce a warning; the result stays unchanged.
				TALTALINOutput.Warning("The value of Default datastore property '" + DS_DB2400.DatabaseName_DisplayName + "' exceeds 10 characteres. This may generate execution errors.");
			}

			// Library List.
			string libraryList = properties.GetPropertyValue<string>("CS_LIBL400");
			// Normalising to an empty string lets the regex match and TrimEnd run without null
			// checks.
			if (String.IsNullOrWhiteSpace(libraryList))
			{
				libraryList = string.Empty;
			}

			// The word-boundary match tests for the whole name: a list "LIB1 PROD" matches "PROD"
			// but not "PRO".
			if (!Regex.IsMatch(libraryList, @"\b" + dbName + @"\b", RegexOptions.IgnoreCase))
			{
				TALTALINOutput.Message("'" + dbName + "' added to K2BAudit datastore property '" + DS_DB2400.DatabaseName_DisplayName + "'.");
				// TrimEnd(null) strips trailing whitespace before the single-space join, so "LIB1
				// " plus "MYDB" gives "LIB1 MYDB". An empty list gives " MYDB".
				libraryList = libraryList.TrimEnd(null) + " " + dbName;
				// The model is saved so the edited property persists.
				properties.SetPropertyValue("CS_LIBL400", libraryList);
				((Jalnora.Udm.Framework.Entity)LanviRa.Utils.Context.DefaultDataStore.Model).Save();
			}

			// The audit datastore name is checked only when this knowledge base has the Audited
			// role and an audit datastore exists.
			if ( KnowledgeBaseRoleProperty.GetValue() == AuditKnowledgebaseRole.Audited )
			{
				if ( Context.AuditDatastore != null )
				{
					// Database Name.
					string auditDBName = ((PropertiesObject)Context.AuditDatastore.Properties).GetPropertyValue<string>("CS_DBNAME");
					// Unlike the default name, a null audit name marks failure but lets the method
					// finish and return.
					if ( auditDBName == null )
					{
						TALTALINOutput.Error("The value of K2BAudit datastore property '" + DS_DB2400.DatabaseName_DisplayName + "' must be specified.");
						retVal = false;
					}
					else if ( auditDBName.Length > 10 )
					{
						// Because of the else-if chain, a name longer than 10 characters gets this
						// warning and is never added to the library list.
						TALTALINOutput.Warning("The value of K2BAudit datastore property '" + DS_DB2400.DatabaseName_DisplayName + "' exceeds 10 characteres. This may generate execution errors.");
					}
					else if (
                        !Regex.IsMatch(libraryList, @"\b" + auditDBName + @"\b", RegexOptions.IgnoreCase)
                       )
					{
						// The local libraryList already holds any name appended above, so both
						// names end up in the list, e.g. "LIB1 MAIN AUD".
						TALTALINOutput.Message("'" + auditDBName + "' added to K2BAudit datastore property '" + DS_DB2400.DatabaseName_DisplayName + "'.");
						properties.SetPropertyValue("CS_LIBL400", libraryList.TrimEnd(null) + " " + auditDBName);
						((Jalnora.Udm.Framework.Entity)LanviRa.Utils.Context.DefaultDataStore.Model).Save();
					}
				}
			}

			return retVal;
		}
        
		/// <summary>
		/// Empty quote strings mean identifiers are emitted unquoted.
		/// </summary>
		public override string QuoteStart
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return ""; }
		}

        public override string QuoteEnd
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return ""; }
		}

		public override string NowCode
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return "NOW()"; }
		}

		/// <summary>
		/// No UTC expression is provided for this DBMS.
		/// </summary>
		public override string NowCodeUTC
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {return null;}
		}

		public override bool SupportsSchema
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return false; }
		}

        /// <summary>
        /// Used to qualify objects as library/name, as in DropTriggerStatement and the ALOAD
        /// insert.
        /// </summary>
        public override string NameItemsSeparator
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return @"/"; }
		}

        /// <summary>
        /// The "n" and "o" prefixes match the correlation names declared by the REFERENCING clauses
        /// in CreateTriggerStatement.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetNewName(string name)
		{
			return "n." + name;
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetOldName(string name)
		{
			return "o." + name;
		}

        /// <summary>
        /// Returns one atomic block. When &lt;AuditedDB&gt; is replaced with nothing, the trigger
        /// is dropped by its bare name; otherwise it is dropped only if the catalog lists it under
        /// that library.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DropTriggerStatement(string triggerName, Table table)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("BEGIN ATOMIC");
			{
				sb.AppendLine("\tIF '<AuditedDB>' = '' THEN");
				{
					// The name is upper-cased only for the catalog comparison, while the DROP uses
					// it as given.
					sb.AppendLine("\t\tIF EXISTS( SELECT 1 FROM QSYS2/SYSTRIGGERS WHERE TRIGGER_NAME = '" + triggerName.ToUpper() + "') THEN");
					sb.AppendLine("\t\t\tDROP TRIGGER " + triggerName + ";");
					sb.AppendLine("\t\tEND IF;");
				}
				sb.AppendLine("\tELSEIF EXISTS( SELECT 1 FROM QSYS2/SYSTRIGGERS WHERE TRIGGER_NAME = '" + triggerName.ToUpper() + "' AND TRIGGER_SCHEMA = UPPER('<AuditedDB>')) THEN");
				{
					sb.AppendLine("\t\tDROP TRIGGER <AuditedDB>" + this.NameItemsSeparator + triggerName + ";");
				}
				sb.AppendLine("\tEND IF;");
			}
			sb.AppendLine("END");
			
			return sb.ToString();
		}
		
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool AnyNullableDate(TALTALINAuditHelpers.AuditAttributeCollection auditAttributes)
		{
			// The EmptyDate sentinel is needed only under the Date_Null date setting; otherwise
			// nullable DATE columns are treated like text.
			if (LanviRa.Utils.PropertiesDefinition.iSeriesDateDataTypeDefinitionProperty.Instance.GetValue(LanviRa.Utils.Context.DefaultDataStore.Properties) == DS_AS400NATIVE.DateDataTypeDefinition_Enum.Date_Null)
			{
                return auditAttributes.Any(x => x.IsNullable && x.Datatype == eDBType.DATE);
			}
			return false;
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool AnyNullableDateTime(TALTALINAuditHelpers.AuditAttributeCollection auditAttributes)
		{
            // Unlike AnyNullableDate, there is no datastore setting check for DATETIME.
            return auditAttributes.Any(x => x.IsNullable && x.Datatype == eDBType.DATETIME);            
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string CreateTriggerStatement(string triggerName, Transaction transaction, Table table, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES operation, string condition, bool auditUnchangedUpdates, bool logUnchangedAttributes, TALTALINAuditHelpers.AuditAttributeCollection auditAttributes)
		{
			KBModel kbModel = (KBModel) transaction.Model;
			SourceBase code = new SourceBase();

			string field = string.Empty;

			// An AFTER trigger on the fully qualified table, so audit rows are written only once
			// the change has been applied.
			code.AppendLine("CREATE TRIGGER " + triggerName + " AFTER " + Constants.AuditProcOperationValues(operation) + " ON " + this.GetTableFullyQualifiedName(table));
			
			if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS)
			{
				code.AppendLine("REFERENCING NEW AS n" );
			}
			else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD)
			{
				code.AppendLine("REFERENCING NEW AS n OLD AS o" );
			}
			else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.DLT)
			{
				code.AppendLine("REFERENCING OLD AS o" );
			}
			
			// The row-level clause lets the body read the per-row correlation names n and o.
			code.AppendLine("FOR EACH ROW MODE DB2SQL" );
			code.Indent();
			
			// The condition is optional; when it is given, the trigger body runs only for rows
			// that satisfy it.
			if (!String.IsNullOrEmpty(condition))
			{
				code.AppendLine("WHEN (" + condition + ")");
			}
			
			code.AppendLine("BEGIN ATOMIC");

			// The Changed flag is declared only for updates that must skip rows with no audited
			// differences.
			if ((operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD) && (!auditUnchangedUpdates))
			{
				code.AppendLine("DECLARE Changed SMALLINT;" );
			}

            code.AppendLine("DECLARE auditValue CLOB;");

            code.AppendLine("DECLARE V_AppUser CHAR(50);");
			code.AppendLine("DECLARE V_ClientId CHAR(50);");
			code.AppendLine("DECLARE V_Tenant CHAR(50);");

			if (AnyNullableDate(auditAttributes))
			{
				code.AppendLine("DECLARE EmptyDate DATE;");
			}
			
			if (AnyNullableDateTime(auditAttributes))
			{
				code.AppendLine("DECLARE EmptyDateTime TIMESTAMP;");
			}

			// GETAUDIT fills the user, client and tenant variables that the final INSERT writes.
			code.AppendLine("CALL GETAUDIT(V_AppUser, V_ClientId, V_Tenant);" );
			
			if ((operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD) && (!auditUnchangedUpdates))
			{
				code.AppendLine("SET Changed = 0;");
			}

			code.AppendLine("");
			
			// For UPD, the current values come from the new row "n", while old values come from
			// each attribute's OldColumnName.
			string row = "o";
			if ((operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS) || (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD))
			{
				row = "n";
			}

			// This must agree with the DECLARE test above, so each sentinel is only set when it
			// was declared.
			if (AnyNullableDate(auditAttributes))
			{
				code.AppendLine("SET EmptyDate = DATE('00010101000000');");
			}

			if (AnyNullableDateTime(auditAttributes))
			{
				code.AppendLine("SET EmptyDateTime = TIMESTAMP('00010101000000');");
			}
			
			// Opens the document that is closed with "</As>" after the attribute loop.
			code.AppendLine("SET auditValue = '<As V=\"1\">';");
			
			// Datos.
			foreach(TALTALINAuditHelpers.AuditAttribute x in auditAttributes)
			{
				// sqlValue is the current-value expression and field is the old-value expression;
				// both get the same wrapping below.
				string sqlValue = row + "." + x.ExternalName;
				field = x.OldColumnName ?? "";
				string ifExpr = String.Empty;

				if (x.IsNullable)
				{
					// Picks the replacement for NULL by type. A nullable DATE under a
					// non-Date_Null setting falls through to the "' '" case.
					string nullValue = "";
					if (EnumUtils.IsNumericDataType(x.Datatype))
					{
						nullValue = "0";
					}
					else if (x.Datatype == eDBType.BOOLEAN)
					{
						nullValue = "0";
					}
					else if ((x.Datatype == eDBType.DATE) && (LanviRa.Utils.PropertiesDefinition.iSeriesDateDataTypeDefinitionProperty.Instance.GetValue(LanviRa.Utils.Context.DefaultDataStore.Properties) == DS_AS400NATIVE.DateDataTypeDefinition_Enum.Date_Null))
					{
						nullValue = "EmptyDate";
					}
					else if (x.Datatype == eDBType.DATETIME)
					{
						nullValue = "EmptyDateTime";
					}
					else
					{
						nullValue = "' '";
					}

					sqlValue = "IFNULL(" + sqlValue + "," + nullValue + ")";
					field = "IFNULL(" + field + "," + nullValue + ")";
					// COALESCE is applied on both sides so a NULL compares equal to its
					// replacement; a plain NULL comparison would never be true. For a nullable
					// numeric PRICE this gives "COALESCE(n.PRICE, 0) != COALESCE(<old>, 0)".
					ifExpr = "COALESCE(" + row + "." + x.ExternalName + ", " + nullValue + ") != COALESCE(" + x.OldColumnName + ", " + nullValue + ")";
				}
				else
				{
					ifExpr = row + "." + x.ExternalName + " != " + x.OldColumnName;
				}

				// String values go through XMLTEXT so markup characters are escaped inside the
				// attribute text. For example, a CHARACTER NAME on insert becomes
				// XMLSERIALIZE(XMLTEXT(rtrim(n.NAME)) AS VARCHAR(255)).
				if (EnumUtils.IsStringDataType(x.Datatype))
				{
					int length;
					string castType;
					if (x.Datatype == eDBType.CHARACTER)
					{
						length = 255;
						castType = "VARCHAR";
						sqlValue = "rtrim(" + sqlValue + ")";
						field = "rtrim(" + field + ")";
					}
					else if (x.Datatype == eDBType.VARCHAR)
					{
						length = 32704;
						castType = "VARCHAR";
					}
					else
					{
						// String types other than CHARACTER and VARCHAR are serialised as CLOB
						// with the largest int length.
						length = int.MaxValue;
						castType = "CLOB";
					}

					sqlValue = String.Format("XMLSERIALIZE(XMLTEXT({0}) AS {1}({2}))", sqlValue, castType, length);
					field = String.Format("XMLSERIALIZE(XMLTEXT({0}) AS {1}({2}))", field, castType, length);
				}
				else
				{
					// Non-string values are only cast to VARCHAR, without XML escaping.
					sqlValue = "VARCHAR(" + sqlValue + ")";
					field = "VARCHAR(" + field + ")";
				}
				
				// Key attributes are always written, whether or not they changed: as C on insert
				// and as O otherwise.
				if (x.IsKey)
				{
					if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS)
					{
						code.AppendLine("SET auditValue = auditValue || '<A N=\"" + x.Name + "\" K=\"T\" C=\"' || " + sqlValue + " || '\"/>';");
					}
					else
					{
						code.AppendLine("SET auditValue = auditValue || '<A N=\"" + x.Name + "\" K=\"T\" O=\"' || " + sqlValue + " || '\"/>';");
					}
				}
				else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS)
				{
					code.AppendLine("SET auditValue = auditValue || '<A N=\"" + x.Name + "\" C=\"' || " + sqlValue + " || '\"/>';");
				}
				else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD)
				{
					// With logUnchangedAttributes, every attribute's O value is logged and only C
					// is conditional; otherwise the whole element is emitted only when the value
					// differs.
					if (logUnchangedAttributes)
					{
						code.AppendLine("SET auditValue = auditValue || '<A N=\"" + x.Name + "\" O=\"' || " + field + " || '\"';");
						code.AppendLine("IF " + ifExpr + " THEN");
						code.Indent();
					}
					else
					{
						code.AppendLine("IF " + ifExpr + " THEN");
						code.Indent();
						code.AppendLine("SET auditValue = auditValue || '<A N=\"" + x.Name + "\" O=\"' || " + field + " || '\"';");
					}

					// Changed is set inside the IF, so it becomes 1 only when at least one
					// attribute differs.
					if (!auditUnchangedUpdates)
					{
						code.AppendLine("SET Changed = 1;" );
					}

					code.AppendLine("SET auditValue = auditValue || ' C=\"' || " + sqlValue + " || '\"';");

					if (logUnchangedAttributes)
					{
						// END IF comes before the element is closed here, so "/>" is always
						// written and the markup stays balanced.
						code.AppendLine("END IF;");
						code.Outdent();
						code.AppendLine("SET auditValue = auditValue || '/>';");
					}
					else
					{
						code.AppendLine("SET auditValue = auditValue || '/>';");
						code.AppendLine("END IF;");
						code.Outdent();
					}
				}
				else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.DLT)
				{
					code.AppendLine("SET auditValue = auditValue || '<A N=\"" + x.Name + "\" O=\"' || " + sqlValue + " || '\"/>';");
				}
			}
			
			// Fin Datos.
			
			code.AppendLine("SET auditValue = auditValue || '</As>';");

			// Skips the audit insert entirely when no attribute changed.
			if ((operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD) && (!auditUnchangedUpdates))
			{
				code.AppendLine("IF Changed = 1 THEN");
				code.Indent();
			}

			// The enum value is formatted by name as the operation code, and the timestamp
			// expression comes from GetServerDate for the model.
			code.AppendLine(String.Format("INSERT INTO {0}{1}ALOAD (AlDateTime, AlTenant, AlApplicationUser, AlOperation, AlEntity, AlTable, AlValue, ALCAppWS) VALUES ( {2}, V_Tenant, V_AppUser, '{3}', '{4}', '{5}', auditValue, V_ClientId);", "<AnalyzerDB>", this.NameItemsSeparator, GetServerDate(kbModel), operation, transaction.Name, table.Name));

			if ((operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD) && (!auditUnchangedUpdates))
			{
				code.AppendLine("END IF;");
				code.Outdent();
			}

			// END closes BEGIN ATOMIC, and Outdent balances the Indent after the row-level clause.
			code.AppendLine("END");
			code.Outdent();

			return code.Content;
		}
	}
}
