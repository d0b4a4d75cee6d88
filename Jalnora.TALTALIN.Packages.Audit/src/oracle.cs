/*
 * Generates Oracle SQL for row-level auditing: a trigger that, after each insert, update or
 * delete, builds an XML-like text of the row's attribute values in a CLOB and inserts it with
 * session details into the aload table, plus a drop statement that tolerates a missing trigger.
 * The property overrides give the AuditDBMS base class its Oracle dialect: double-quote
 * identifiers, SYSTIMESTAMP-based current-time expressions and :new/:old row references.
 * CreateTriggerStatement depends on the audk2b package for tenant, user, workstation and a cached
 * v$session row, which the trigger loads on first use in a session.
 */
using System;

using System.Text;

using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Entities;

using LanviRa.Utils;

using Constants = Jalnora.TALTALIN.Packages.Audit.Constants;

namespace Jalnora.TALTALIN.Packages.Audit
{
    /// <summary>
    /// Oracle dialect of AuditDBMS; apart from the two statement builders, each member returns a
    /// fixed value.
    /// </summary>
    public class Oracle : AuditDBMS
    {
        public override ObjectDefinition BeforeCommitProcedure
        {
            get
            {
                return CommonObjects.OracleBeforeCommitProcedure;
            }
        }

        public override string Name
        {
            get
            {
                return "Oracle";
            }
        }

        public override string Description
        {
            get
            {
                return "Oracle";
            }
        }

        public override DbmsType DbmsType
        {
            get
            {
                return DbmsType.Oracle;
            }
        }

        public override string QuoteStart
        {
            get
            {
                return "\"";
            }
        }

        public override string QuoteEnd
        {
            get
            {
                return "\"";
            }
        }

        public override string NowCode
        {
            get
            {
                // SYSTIMESTAMP is in the database server's time zone; NowCodeUTC converts the same
                // value to UTC.
                return "SYSTIMESTAMP";
            }
        }

        public override string NowCodeUTC
        {
            get
            {
                return "SYS_EXTRACT_UTC(SYSTIMESTAMP)";
            }
        }

        public override string GetNewName(string name)
        {
            // Prefixes a column with the trigger's new-row reference, so "AMOUNT" becomes
            // ":new.AMOUNT"; GetOldName does the same with ":old".
            return ":new." + name;
        }

        public override string GetOldName(string name)
        {
            return ":old." + name;
        }

        /// <summary>
        /// Builds the trigger text line by line in a SourceBase, opening nested blocks (optional
        /// outer condition, optional Changed check) on the way in and closing them in reverse order
        /// at the end, so every Indent must be matched by an Outdent and every IF by an END IF.
        /// </summary>
        public override string CreateTriggerStatement(string triggerName, Transaction transaction, Table table, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES operation, string condition, bool auditUnchangedUpdates, bool logUnchangedAttributes, TALTALINAuditHelpers.AuditAttributeCollection auditAttributes)
        {
            KBModel model = transaction.Model;
            bool auditLUW = AuditLUWProperty.Instance.GetValue();
            SourceBase proc = new SourceBase();

            proc.AppendLine(string.Format("CREATE OR REPLACE TRIGGER {0} AFTER {1} ON {2}", triggerName, Constants.AuditProcOperationValues(operation), GetUndelimitedTableName(table)));
            proc.AppendLine("FOR EACH ROW");
            proc.Indent();
            proc.AppendLine("DECLARE");
            proc.Indent();
            // Changed exists only when unchanged updates are skipped; the same condition guards
            // its reset, its setting, and the IF around the insert, so all of them must stay in
            // step.
            if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD && !auditUnchangedUpdates)
                proc.AppendLine("Changed INT;");
            proc.AppendLine("auditValue CLOB;");
            proc.Outdent();
            proc.AppendLine("BEGIN");
            proc.Indent();
            if (!string.IsNullOrEmpty(condition))
            {
                proc.AppendLine(string.Format("IF {0} THEN", condition));
                proc.Indent();
            }
            // audk2b.vsess is a package variable, so the session row is queried only when its sid
            // is still null and is reused by later trigger runs in the same session.
            proc.AppendLine("IF audk2b.vsess.sid IS NULL THEN");
            proc.Indent();
            proc.AppendLine("SELECT * INTO audk2b.vsess FROM v$session WHERE sid = (SELECT MAX(sid) FROM v$mystat);");
            proc.AppendLine("END IF;");
            proc.Outdent();

            // Insert and update record the current value from :new, while delete has only :old;
            // old values for updates come from attr.OldColumnName instead.
            string rowName = ":old";
            if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS || operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD)
                rowName = ":new";
            if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD && !auditUnchangedUpdates)
                proc.AppendLine("Changed := 0;");
            // Every trigger run starts a fresh document; the V attribute is a fixed "1" and each
            // attribute adds one A element before the closing As.
            proc.AppendLine("auditValue := '<As V=\"1\">';");
            foreach (TALTALINAuditHelpers.AuditAttribute attr in auditAttributes)
            {
                // For an attribute with external name CUSTNAME on an update this gives
                // ":new.CUSTNAME", which is used raw in the change test and wrapped as condValue
                // for output.
                string newColumn = string.Format("{0}.{1}", rowName, attr.ExternalName);
                string oldColumn = attr.OldColumnName;
                string condValue = newColumn;
                string compareString = oldColumn ?? "";
                string attrCondition;

                // Nullable columns are wrapped so the concatenated text is not lost, and compared
                // with IS NULL, because Oracle reads '' as NULL and a change to or from NULL would
                // otherwise make the comparison unknown.
                if (attr.IsNullable)
                {
                    string nullValue = "''";
                    condValue = string.Format("NVL({0}, {1})", condValue, nullValue);
                    compareString = string.Format("NVL({0}, {1})", compareString, nullValue);
                    attrCondition = string.Format("({0} != {1} OR ({0} IS NULL AND {1} IS NOT NULL) OR ({0} IS NOT NULL AND {1} IS NULL))", newColumn, oldColumn);
                }
                else
                {
                    attrCondition = string.Format("{0} != {1}", newColumn, oldColumn);
                }

                // Only text is escaped; '&' is replaced first so the ampersands of the entities
                // added by the later replacements are not escaped again.
                if (EnumUtils.IsStringDataType(attr.Datatype))
                {
                    if (attr.Datatype == eDBType.CHARACTER)
                    {
                        // CHARACTER values are trimmed of trailing blanks, so padding of
                        // fixed-length columns does not appear in the logged text.
                        condValue = string.Format("TRIM(TRAILING ' ' FROM {0})", condValue);
                        compareString = string.Format("TRIM(TRAILING ' ' FROM {0})", compareString);
                    }
                    condValue = string.Format("REPLACE(REPLACE(REPLACE(REPLACE({0}, '&', '&amp;'), '<', '&lt;'), '>', '&gt;'), '\"', '&quot;')", condValue);
                    compareString = string.Format("REPLACE(REPLACE(REPLACE(REPLACE({0}, '&', '&amp;'), '<', '&lt;'), '>', '&gt;'), '\"', '&quot;')", compareString);
                }
                else if (attr.Datatype == eDBType.DATE)
                {
                    // DATE values are written as year-month-day only, dropping any time part
                    // Oracle keeps in the column.
                    condValue = string.Format("TO_CHAR( {0}, 'yyyy-mm-dd')", condValue);
                    compareString = string.Format("TO_CHAR( {0}, 'yyyy-mm-dd')", compareString);
                }
                else if (EnumUtils.IsDateTimeWithMilliseconds(attr.Attribute))
                {
                    // This check comes before the plain DATETIME branch, so attributes with
                    // milliseconds get three fractional-second digits instead of being cut to
                    // whole seconds.
                    condValue = string.Format("TO_CHAR( {0}, 'yyyy-mm-dd hh24:mi:ss.ff3')", condValue);
                    compareString = string.Format("TO_CHAR( {0}, 'yyyy-mm-dd hh24:mi:ss.ff3')", compareString);
                }
                else if (attr.Datatype == eDBType.DATETIME)
                {
                    condValue = string.Format("TO_CHAR( {0}, 'yyyy-mm-dd hh24:mi:ss')", condValue);
                    compareString = string.Format("TO_CHAR( {0}, 'yyyy-mm-dd hh24:mi:ss')", compareString);
                }

                // Key attributes are logged for every operation, with K="T" and never inside a
                // change test; an insert gives them C (current), update and delete give O (old).
                if (attr.IsKey)
                {
                    if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS)
                        proc.AppendLine(string.Format("auditValue := auditValue || '<A N=\"{0}\" K=\"T\" C=\"' || {1} || '\"/>';", attr.Name, condValue));
                    else
                        proc.AppendLine(string.Format("auditValue := auditValue || '<A N=\"{0}\" K=\"T\" O=\"' || {1} || '\"/>';", attr.Name, condValue));
                }
                else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS)
                {
                    proc.AppendLine(string.Format("auditValue := auditValue || '<A N=\"{0}\" C=\"' || {1} || '\"/>';", attr.Name, condValue));
                }
                else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD)
                {
                    // With logUnchangedAttributes the O part is written for every attribute and
                    // only the C part depends on the change test; otherwise the whole element, O
                    // through the closing "/>", sits inside the IF and unchanged attributes leave
                    // no trace.
                    if (logUnchangedAttributes)
                    {
                        proc.AppendLine(string.Format("auditValue := auditValue || '<A N=\"{0}\" O=\"' || {1} || '\"';", attr.Name, compareString));
                        proc.AppendLine(string.Format("IF {0} THEN", attrCondition));
                        proc.Indent();
                    }
                    else
                    {
                        proc.AppendLine(string.Format("IF {0} THEN", attrCondition));
                        proc.Indent();
                        proc.AppendLine(string.Format("auditValue := auditValue || '<A N=\"{0}\" O=\"' || {1} || '\"';", attr.Name, compareString));
                    }
                    // Any changed attribute sets Changed to 1, and the insert later runs only in
                    // that case, so an update that changes no audited attribute writes no audit
                    // row.
                    if (!auditUnchangedUpdates)
                        proc.AppendLine("Changed := 1;");
                    proc.AppendLine(string.Format("auditValue := auditValue || ' C=\"' || {0} || '\"';", condValue));
                    if (logUnchangedAttributes)
                    {
                        proc.AppendLine("END IF;");
                        proc.Outdent();
                        proc.AppendLine("auditValue := auditValue || '/>';");
                    }
                    else
                    {
                        proc.AppendLine("auditValue := auditValue || '/>';");
                        proc.AppendLine("END IF;");
                        proc.Outdent();
                    }
                }
                else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.DLT)
                {
                    // For a delete rowName is :old, so condValue here already holds the deleted
                    // value.
                    proc.AppendLine(string.Format("auditValue := auditValue || '<A N=\"{0}\" O=\"' || {1} || '\"/>';", attr.Name, condValue));
                }
            }

            proc.AppendLine("auditValue := auditValue || '</As>';");
            if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD && !auditUnchangedUpdates)
            {
                proc.AppendLine("IF Changed = 1 THEN");
                proc.Indent();
            }
            // When the AuditLUW property is on, one more column and value are appended so audit
            // rows from one database transaction share the local transaction id.
            string utlIdColumn = auditLUW ? ", ALUtlId" : "";
            string transactionIdValue = auditLUW ? ", dbms_transaction.LOCAL_TRANSACTION_ID" : "";
            // The operation enum is written through its name into ALOPERATION, and table and
            // transaction names go in as quoted literals; the timestamp expression comes from the
            // base class GetServerDate for the model.
            proc.AppendLine(string.Format("INSERT INTO {0}.aload(ALDATETIME, ALTenant, ALAPPLICATIONUSER, ALOPERATION, ALTABLE, ALENTITY, ALVALUE, ALOSUSER, ALDBMSUSER, ALCAPPWS, ALCDBMSWS{1}) VALUES({2}, audk2b.tenant, audk2b.usuario, '{3}', '{4}', '{5}', auditValue, audk2b.vsess.OSUSER, audk2b.vsess.USERNAME, audk2b.workstation, audk2b.vsess.MACHINE{6});", "<AnalyzerDB>", utlIdColumn, GetServerDate(model), operation, table.Name, transaction.Name, transactionIdValue));
            if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD && !auditUnchangedUpdates)
            {
                proc.AppendLine("END IF;");
                proc.Outdent();
            }
            // Closes the optional outer condition opened before the session check, after the
            // Changed block has been closed.
            if (!string.IsNullOrEmpty(condition))
            {
                proc.AppendLine("END IF;");
                proc.Outdent();
            }
            proc.AppendLine(string.Format("END {0};", triggerName));
            proc.Outdent();

            return proc.Content;
        }

        /// <summary>
        /// Wraps the base drop statement in an anonymous PL/SQL block that runs it with EXECUTE
        /// IMMEDIATE and ignores ORA-04080 (trigger does not exist), so dropping a trigger that is
        /// not there succeeds while any other error is raised again.
        /// </summary>
        public override string DropTriggerStatement(string triggerName, Table table)
        {
            StringBuilder proc = new StringBuilder();

            proc.AppendLine("Begin");
            proc.AppendLine("  Execute immediate '" + base.DropTriggerStatement(triggerName, table) + "';");
            proc.AppendLine("  exception");
            proc.AppendLine("    when others then");
            proc.AppendLine("      if sqlcode != -4080 then");
            proc.AppendLine("        raise;");
            proc.AppendLine("      end if;");
            proc.AppendLine("end;");

            return proc.ToString();
        }
    }
}
