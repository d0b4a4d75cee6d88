/*
 * Generates MySQL trigger DDL for auditing: each trigger builds an XML-like text payload for the
 * affected row and inserts it into an aload table. CreateTriggerStatement wraps the body in a
 * custom delimiter, declares local variables, and reads session variables for user, IP and tenant.
 * It then adds one element per audited attribute, using rules for nulls, string escaping, keys and
 * operation type. GetConvertedCondition turns V_BOOLEAN nodes into plain text and passes every
 * other node to the base class.
 */
using System;
using Jalnora.Genexus.Common.Entities;
using Antlr.Runtime.Tree;
using LanviRa;
using LanviRa.Utils;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using static Jalnora.TALTALIN.Packages.Audit.TALTALINAuditHelpers;
using Constants = Jalnora.TALTALIN.Packages.Audit.Constants;
using Jalnora.Genexus.Common;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public class MySQL : AuditDBMS
	{
		public override string Name { get { return "MySQL"; } }
		public override string Description { get { return "MySQL"; } }
		public override DbmsType DbmsType { get { return DbmsType.MySQL; } }
        /// <summary>
        /// Backticks are MySQL's identifier quotes, so quoted names come out as `Name`.
        /// </summary>
        public override string QuoteStart { get { return "`"; } }
        public override string QuoteEnd { get { return "`"; } }
        /// <summary>
        /// The (3) asks for fractional seconds to millisecond precision.
        /// </summary>
        public override string NowCode { get { return "NOW(3)"; } }
        public override string NowCodeUTC { get { return "UTC_TIMESTAMP(3)"; } }

		/// <summary>
		/// Qualifies a column with the trigger's new-row alias; for example, "Price" becomes
		/// "NEW.Price".
		/// </summary>
		public override string GetNewName(string name)
		{
			return "NEW." + name;
		}

		public override string GetOldName(string name)
		{
			return "OLD." + name;
		}

        public override string GetConvertedCondition(ITree tree, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES mode, TALTALINAuditHelpers.AuditAttributeCollection auditAttributes)
        {
			// Upper-casing the node text makes the V_BOOLEAN match case-insensitive.
			string tipo = tree.Text.ToUpper();

			if (tipo == "V_BOOLEAN")
			{
				// The first child's text is returned verbatim as the condition.
				return tree.GetChild(0).Text;				
			}

            return base.GetConvertedCondition(tree, mode, auditAttributes);

        }

		public override string DropTriggerStatement(string triggerName, Table table)
		{
			// IF EXISTS keeps the drop from failing when the trigger is not there yet.
			return "DROP TRIGGER IF EXISTS " + triggerName + ";";
		}

        public override string CreateTriggerStatement(
			string triggerName, 
			Transaction transaction,
			Table table, 
			Constants.AUDIT_PROC_DBMS_OPERATION_VALUES operation, 
			String condition,
			bool auditUnchangedUpdates,
			bool logUnchangedAttributes,
			TALTALINAuditHelpers.AuditAttributeCollection auditAttributes)
        {
            KBModel model = transaction.Model;
            SourceBase sb = new SourceBase();

            // Switching the delimiter to $$ stops the semicolons inside the body from ending the
            // CREATE TRIGGER statement early; it is reset at the end.
            sb.AppendLine("delimiter $$");

			sb.AppendLine("CREATE TRIGGER " + triggerName + " AFTER " + Constants.AuditProcOperationValues(operation) + " ON " + GetTableFullyQualifiedName(table));
			sb.AppendLine("FOR EACH ROW BEGIN");

			sb.Indent();

			// The Changed flag is declared only in this case, and the same test guards every later
			// use of it, so these conditions must stay in step.
			if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD && !auditUnchangedUpdates)
				sb.AppendLine("DECLARE Changed TINYINT;");

            sb.AppendLine("DECLARE K2BAuserName CHARACTER(50);");

            sb.AppendLine("DECLARE K2BIP CHARACTER(50);");

            sb.AppendLine("DECLARE K2BTenant CHARACTER(50);");

	        sb.AppendLine("DECLARE DBMSUser CHARACTER(90);");

            sb.AppendLine("DECLARE auditValue MEDIUMTEXT;");

			sb.AppendLine("");

			// A non-empty condition wraps the whole body; the matching END IF comes just before
			// the closing END.
			if (!string.IsNullOrEmpty(condition))
			{
				sb.AppendLine("IF " + condition + " THEN");
				sb.Indent();
			}

			sb.AppendLine("SELECT USER() INTO DBMSUser;");
			// If the session never set these user variables, they read as NULL.
			sb.AppendLine("SELECT @GXUserId INTO K2BAuserName;");
			sb.AppendLine("SELECT @GXIP INTO K2BIP;");
			sb.AppendLine("SELECT @GXTenant INTO K2BTenant;");

			// Deletes read values from the OLD row; inserts and updates read from the NEW row.
			string _new = "OLD";

			if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS || operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD)
			{
				_new = "NEW";
			}

			if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD && !auditUnchangedUpdates)
			{
				sb.AppendLine("SET Changed = 0;");
			}

			// The payload opens with a root element carrying V="1"; it is closed after the loop.
			sb.AppendLine("SET auditValue = '<As V=\"1\">';");

            foreach (var column in auditAttributes)
			{

				string attributeName = _new + "." + column.ExternalName;
				string oldAttributeName = column.OldColumnName ?? "";
				string oldState = string.Empty;

				string nullValue;

                // IFNULL turns NULL into '' because MySQL's CONCAT returns NULL if any argument is
                // NULL, which would blank the whole payload.
                if (column.IsNullable)
                {
                    nullValue = "''";
                    attributeName = "IFNULL(" + attributeName + ", " + nullValue + ")";
                    oldAttributeName = "IFNULL(" + oldAttributeName + ", " + nullValue + ")";

					// Compatibilidad con base de datos antiguas:
					// Siempre trata blancos como nulos
					oldState = "COALESCE(" + _new + "." + column.ExternalName + ", " + nullValue + ") != COALESCE(" + column.OldColumnName + ", " + nullValue + ")";
                }
                else
                {
                    oldState = _new + "." + column.ExternalName + " != " + column.OldColumnName;
                }

                if (LanviRa.Utils.EnumUtils.IsStringDataType(column.Datatype))
                {
                    // Only CHARACTER values are right-trimmed, so trailing blanks are dropped from
                    // the log.
                    if (column.Datatype == eDBType.CHARACTER)
                    {
                        attributeName = "rtrim(" + attributeName + ")";
                        oldAttributeName = "rtrim(" + oldAttributeName + ")";
                    }

                    // '&' must be escaped first; otherwise the '&' produced by the later
                    // replacements would be escaped a second time, giving for example '&amp;lt;'.
                    attributeName = "REPLACE(REPLACE(REPLACE(REPLACE(" + attributeName + ", '&', '&amp;'), '<', '&lt;'), '>', '&gt;'), '\"', '&quot;')";
                    oldAttributeName = "REPLACE(REPLACE(REPLACE(REPLACE(" + oldAttributeName + ", '&', '&amp;'), '<', '&lt;'), '>', '&gt;'), '\"', '&quot;')";
                }

				// Key columns skip the change test and are always written: C for inserts, O
				// otherwise. For example, key CustomerId=42 on an update gives <A N="CustomerId"
				// K="T" O="42"/>.
				if (column.IsKey)
				{
					string keyString = " K=\"T\"";

					if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS)
					{
						sb.AppendLine("SET auditValue = CONCAT(auditValue, '<A N=\"" + column.Name + "\"" + keyString + " C=\"', " + attributeName + ", '\"/>');");
					}
					else
					{
						sb.AppendLine("SET auditValue = CONCAT(auditValue, '<A N=\"" + column.Name + "\"" + keyString + " O=\"', " + attributeName + ", '\"/>');");
					}
					continue;
				}

				// Inserts record only the current value of each attribute.
				if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS)
                {
					sb.AppendLine("SET auditValue = CONCAT(auditValue, '<A N=\"" + column.Name + "\" C=\"', " + attributeName + ", '\"/>');");
                    continue;
                }

				if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD)
				{
                    // With logUnchangedAttributes, the element and its old value are written
                    // unconditionally, and only the C part waits on the change test. For example,
                    // an unchanged X=5 gives <A N="X" O="5"/>; without the flag it gives nothing.
                    if (logUnchangedAttributes)
                    {
                        sb.AppendLine("SET auditValue = CONCAT(auditValue, '<A N=\"" + column.Name + "\" O=\"', " + oldAttributeName + ", '\"');");
                        sb.AppendLine("IF " + oldState + " THEN");
                        sb.Indent();
                    }
                    else
                    {
                        sb.AppendLine("IF " + oldState + " THEN");
                        sb.Indent();
                        sb.AppendLine("SET auditValue = CONCAT(auditValue, '<A N=\"" + column.Name + "\" O=\"', " + oldAttributeName + ", '\"');");
                    }

                    if (!auditUnchangedUpdates)
                    {
                        // Marking Changed lets the final INSERT run.
                        sb.AppendLine("SET Changed = 1;");
                    }

					sb.AppendLine("SET auditValue = CONCAT(auditValue, ' C=\"', " + attributeName + ", '\"');");

					if (logUnchangedAttributes)
					{
						sb.AppendLine("END IF;");
						sb.Outdent();
						sb.AppendLine("SET auditValue = CONCAT(auditValue, '/>');");
					}
					else
					{
						sb.AppendLine("SET auditValue = CONCAT(auditValue, '/>');");
						sb.AppendLine("END IF;");
						sb.Outdent();
					}
				}
				else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.DLT)
				{
                    // For deletes, attributeName is built on OLD, so it holds the removed value.
                    sb.AppendLine("SET auditValue = CONCAT(auditValue, '<A N=\"" + column.Name + "\" O=\"', " + attributeName + ", '\"/>');");
				}
            }

            sb.AppendLine("SET auditValue = CONCAT(auditValue,'</As>');");

			// An update that changes no audited non-key attribute writes no audit row.
			if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD && !auditUnchangedUpdates)
			{
				sb.AppendLine("IF Changed = 1 THEN");
				sb.Indent();
			}

            // The schema is written as the literal text "<AnalyzerDB>". ALOperation gets the enum
            // name (for example UPD), and the transaction and table names fill ALEntity and
            // ALTable.
            sb.AppendLine(string.Format("INSERT INTO {0}.aload (ALId, ALDateTime, ALTenant, ALApplicationUser, ALCAPPWS, ALOperation, ALEntity, ALTable, ALValue, ALDBMSUser) Values (Null, {1}, K2BTenant, K2BAUserName, K2BIP, '{2}', '{3}', '{4}', auditValue, DBMSUser);", "<AnalyzerDB>", GetServerDate(transaction.Model), operation, transaction.Name, table.Name));

			if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD && !auditUnchangedUpdates)
			{
				sb.AppendLine("END IF;");
				sb.Outdent();
			}

			if (!string.IsNullOrEmpty(condition))
			{
				sb.AppendLine("END IF;");
				sb.Outdent();
			}

			sb.AppendLine("END");
			// This Outdent balances the Indent made after FOR EACH ROW BEGIN.
			sb.Outdent();

            sb.AppendLine("$$");

            sb.AppendLine("delimiter ;");

            // The returned script includes the delimiter lines, so it has to be run by a client
            // that understands the delimiter command.
            return sb.Content;
        }
	}
}
