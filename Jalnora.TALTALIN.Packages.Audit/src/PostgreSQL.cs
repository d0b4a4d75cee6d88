/*
 * Generates PostgreSQL-specific audit SQL: it reports the DBMS identity, quoting and current-time
 * expressions, and builds the text that drops a row trigger or creates one together with its
 * plpgsql trigger function. CreateTriggerStatement builds an XML-like string of attribute values
 * inside the function. It reads the session's user, IP and tenant settings, then inserts one row
 * into the aload table, with the table's schema prefix chosen by the knowledge base role.
 * FixedAnalyzerDatabaseSchema and the trigger builder both read KnowledgeBaseRoleProperty, so the
 * role decides both the fixed schema and where audit rows go. GetConvertedCondition unwraps two
 * condition node kinds and passes all others to the base conversion.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using static Jalnora.TALTALIN.Packages.Audit.TALTALINAuditHelpers;
using LanviRa.Utils;
using System;

namespace Jalnora.TALTALIN.Packages.Audit
{
    public class PostgreSQL : AuditDBMS
    {
        public override ObjectDefinition BeforeCommitProcedure
        {
            get
            {
                return CommonObjects.PostgreSQLBeforeCommitProcedure;
            }
        }

        public override string Name { get { return @"PostgreSQL"; } }
        public override string Description { get { return @"PostgreSQL"; } }

        public override DbmsType DbmsType
        {
            get { return DbmsType.PostgreSQL; }
        }

        public override bool AuditAndAnalyzerMustBeInSameDatabase
        {
            get { return true; }
        }

        /// <summary>
        /// Null under AllRoles, otherwise the fixed schema "k2baudit"; CreateTriggerStatement falls
        /// back to this when the Audited role's datastore has no schema, so in that role the
        /// fallback is always "k2baudit".
        /// </summary>
        public override string FixedAnalyzerDatabaseSchema
        {
            get
            {
                switch (KnowledgeBaseRoleProperty.GetValue())
                {
                    case AuditKnowledgebaseRole.AllRoles:
                        return null;
                    default:
                        return "k2baudit";
                }
            }
        }

        public override string DropTriggerStatement(string triggerName, Table table)
        {
            // IF EXISTS lets the drop run even when the trigger was never created.
            return "DROP TRIGGER IF EXISTS " + triggerName + " ON " + this.GetTableFullyQualifiedName(table) + ";";
        }

        /// <summary>
        /// Returns two statements in one string: the function definition followed by the CREATE
        /// TRIGGER that binds it to the table for the given operation.
        /// </summary>
        public override string CreateTriggerStatement(string triggerName, Transaction transaction, Table table, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES operation, string condition, bool auditUnchangedUpdates, bool logUnchangedAttributes, AuditAttributeCollection auditAttributes)
        {
            KBModel transactionModel = (KBModel)transaction.Model;
            bool isLUW = AuditLUWProperty.Instance.GetValue();
            // Only an update that must skip unchanged rows needs the Changed flag, e.g. UPD with
            // auditUnchangedUpdates false gives true, while INS or DLT always give false.
            bool trackChanges = operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD && !auditUnchangedUpdates;

            SourceBase source = new SourceBase();
            source.AppendLine("CREATE OR REPLACE FUNCTION " + triggerName + "() RETURNS TRIGGER AS");
            source.AppendLine("$BODY$");
            source.Indent();
            if (trackChanges)
                source.AppendLine("DECLARE Changed BOOLEAN;");
            source.AppendLine("DECLARE K2BAuserName CHARACTER(50);");
            source.AppendLine("DECLARE K2BAuserIP CHARACTER(50);");
            source.AppendLine("DECLARE K2BAtenant CHARACTER(50);");
            source.AppendLine("DECLARE DBMSUser CHARACTER(90);");
            source.AppendLine("DECLARE auditValue TEXT;");
            source.AppendLine("DECLARE tmpValueVar TEXT;");
            source.AppendLine("BEGIN");
            source.Indent();
            // The optional condition wraps the whole body, so a false condition skips both the
            // value building and the insert.
            if (!string.IsNullOrEmpty(condition))
            {
                source.AppendLine("IF " + condition + " THEN");
                source.Indent();
            }

            // Inserts and updates read the NEW row, deletes the OLD row; the previous value of an
            // update comes from att.OldColumnName instead.
            string tBefore = "OLD";
            if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS || operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD)
                tBefore = "NEW";

            if (trackChanges)
                source.AppendLine("SELECT false INTO Changed;");
            source.AppendLine("SELECT '<As V=\"1\">' INTO auditValue;");

            foreach (AuditAttribute att in auditAttributes)
            {
                string value = tBefore + "." + att.ExternalName;
                string oldValue = att.OldColumnName;
                string changedCondition = string.Empty;
                // In PostgreSQL, concatenating text with NULL yields NULL, so a nullable column is
                // coalesced to a type default, e.g. a numeric Price becomes COALESCE(NEW.Price,
                // 0); without this one null value would blank the whole auditValue.
                if (att.IsNullable)
                {
                    string nullValue;
                    if (EnumUtils.IsNumericDataType(att.Datatype))
                        nullValue = "0";
                    else if (att.Datatype == Jalnora.Genexus.Common.eDBType.DATE)
                        nullValue = "'0001-01-01'";
                    else if (att.Datatype == Jalnora.Genexus.Common.eDBType.DATETIME)
                        nullValue = "'0001-01-01 00:00:00'";
                    else if (att.Datatype == Jalnora.Genexus.Common.eDBType.BOOLEAN)
                        nullValue = "false";
                    else
                        nullValue = "''";

                    value = "COALESCE(" + value + ", " + nullValue + ")";
                    oldValue = "COALESCE(" + oldValue + ", " + nullValue + ")";
                    // The change test uses the coalesced, unescaped columns, so NULL and its
                    // substitute default (for example NULL and 0) compare as equal.
                    changedCondition = "COALESCE(" + tBefore + "." + att.ExternalName + ", " + nullValue + ") != COALESCE(" + att.OldColumnName + ", " + nullValue + ")";
                }
                else
                {
                    changedCondition = tBefore + "." + att.ExternalName + " != " + att.OldColumnName;
                }

                // CHARACTER values are right-trimmed to drop padding, then XML special characters
                // are escaped; '&' is replaced first so the entities added by the later
                // replacements are not escaped again, e.g. a<b becomes a&lt;b.
                if (EnumUtils.IsStringDataType(att.Datatype))
                {
                    if (att.Datatype == Jalnora.Genexus.Common.eDBType.CHARACTER)
                    {
                        value = "rtrim(" + value + ")";
                        oldValue = "rtrim(" + oldValue + ")";
                    }
                    value = "REPLACE(REPLACE(REPLACE(REPLACE(" + value + ", '&', '&amp;'), '<', '&lt;'), '>', '&gt;'), '\"', '&quot;')";
                    oldValue = "REPLACE(REPLACE(REPLACE(REPLACE(" + oldValue + ", '&', '&amp;'), '<', '&lt;'), '>', '&gt;'), '\"', '&quot;')";
                }

                // Key attributes carry K="T"; on insert the value is written as C (current), on
                // update and delete as O (old), which for updates holds the NEW value.
                if (att.IsKey)
                {
                    if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS)
                        source.AppendLine("SELECT auditValue || '<A N=\"" + att.Name + "\" K=\"T\" C=\"' || " + value + " || '\"/>' INTO auditValue;");
                    else
                        source.AppendLine("SELECT auditValue || '<A N=\"" + att.Name + "\" K=\"T\" O=\"' || " + value + " || '\"/>' INTO auditValue;");
                }
                else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.INS)
                {
                    source.AppendLine("SELECT auditValue || '<A N=\"" + att.Name + "\" C=\"' || " + value + " || '\"/>' INTO auditValue;");
                }
                else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD)
                {
                    // With logUnchangedAttributes every attribute gets an O value and only changed
                    // ones also get C, e.g. <A N="Price" O="10" C="12"/>; otherwise unchanged
                    // attributes are left out entirely.
                    if (logUnchangedAttributes)
                    {
                        source.AppendLine("SELECT auditValue || '<A N=\"" + att.Name + "\" O=\"' || " + oldValue + " || '\"' INTO auditValue;");
                        source.AppendLine("IF " + changedCondition + " THEN");
                        source.Indent();
                        // Changed is declared only when trackChanges holds, and inside this UPD
                        // branch that equals !auditUnchangedUpdates, so the assignment never
                        // references an undeclared variable.
                        if (!auditUnchangedUpdates)
                            source.AppendLine("SELECT true INTO Changed;");
                        source.AppendLine("SELECT auditValue || ' C=\"' || " + value + " || '\"' INTO auditValue;");
                        source.AppendLine("END IF;");
                        // Indent and Outdent only shape the generated text's layout; placing this
                        // after END IF does not affect the SQL.
                        source.Outdent();
                        source.AppendLine("SELECT auditValue || '/>' INTO auditValue;");
                    }
                    else
                    {
                        source.AppendLine("IF " + changedCondition + " THEN");
                        source.Indent();
                        source.AppendLine("SELECT auditValue || '<A N=\"" + att.Name + "\" O=\"' || " + oldValue + " || '\"' INTO auditValue;");
                        if (!auditUnchangedUpdates)
                            source.AppendLine("SELECT true INTO Changed;");
                        source.AppendLine("SELECT auditValue || ' C=\"' || " + value + " || '\"' INTO auditValue;");
                        source.AppendLine("SELECT auditValue || '/>' INTO auditValue;");
                        source.AppendLine("END IF;");
                        source.Outdent();
                    }
                }
                else if (operation == Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.DLT)
                {
                    source.AppendLine("SELECT auditValue || '<A N=\"" + att.Name + "\" O=\"' || " + value + " || '\"/>' INTO auditValue;");
                }
            }
            // Closes the root element opened before the loop, so the stored value is one
            // well-formed fragment.
            source.AppendLine("SELECT auditValue || '</As>' INTO auditValue;");

            // When tracking changes, the session reads and the insert run only if at least one
            // attribute's change test fired.
            if (trackChanges)
            {
                source.AppendLine("IF Changed THEN");
                source.Indent();
            }

            // Each SHOW sits in its own block that catches undefined_object, so a session that
            // never set the custom setting stores null instead of aborting the audited statement.
            source.AppendLine("BEGIN");
            source.AppendLine("   SHOW genaudit.usuario INTO K2BAuserName;");
            source.AppendLine("   EXCEPTION");
            source.AppendLine("     WHEN undefined_object THEN K2BAuserName := null;");
            source.AppendLine("END;");
            source.AppendLine("BEGIN");
            source.AppendLine("   SHOW genaudit.ip INTO K2BAuserIP;");
            source.AppendLine("   EXCEPTION");
            source.AppendLine("     WHEN undefined_object THEN K2BAuserIP := null;");
            source.AppendLine("END;");
            source.AppendLine("BEGIN");
            source.AppendLine("   SHOW genaudit.tenant INTO K2BAtenant;");
            source.AppendLine("   EXCEPTION");
            source.AppendLine("     WHEN undefined_object THEN K2BAtenant := null;");
            source.AppendLine("END;");
            source.AppendLine("SELECT getpgusername() INTO DBMSUser;");

            // Audited role writes to the audit datastore's schema (falling back to
            // FixedAnalyzerDatabaseSchema); other roles use the default datastore's schema. A
            // non-empty result is trimmed and given a dot, e.g. "audit " becomes "audit.", and an
            // empty one adds no prefix.
            string prefix;
            if (KnowledgeBaseRoleProperty.GetValue() == AuditKnowledgebaseRole.Audited)
            {
                prefix = LanviRa.Utils.PropertiesDefinition.DataStoreSchemaProperty.Instance.GetValue(Context.AuditDatastore.Properties);
                if (string.IsNullOrEmpty(prefix))
                    prefix = this.FixedAnalyzerDatabaseSchema;
            }
            else
            {
                prefix = LanviRa.Utils.PropertiesDefinition.DataStoreSchemaProperty.Instance.GetValue(LanviRa.Utils.Context.DefaultDataStore.Properties);
            }
            if (string.IsNullOrEmpty(prefix))
                prefix = string.Empty;
            else
                prefix = prefix.TrimEnd() + ".";

            // With LUW auditing on, the database transaction id is stored in ALUtlId so rows
            // written by one transaction can be grouped.
            string tLogIdsColumnName = (isLUW) ? ", ALUtlId" : "";
            string transactionId = (isLUW) ? ", txid_current()" : "";

            // Placeholders {3} to {5} place the operation, table name and transaction name as
            // quoted literals; {2} is the server date expression for the transaction's model.
            source.AppendLine(string.Format("INSERT INTO {0}aload( aldatetime, altenant, alapplicationuser, aloperation, altable, alentity, alvalue, aldbmsuser, alcappws{1}) values( {2}, K2BAtenant, K2BAuserName, '{3}', '{4}', '{5}', auditValue, DBMSUser, K2BAuserIP{6});", prefix, tLogIdsColumnName, GetServerDate(transactionModel), operation, table.Name, transaction.Name, transactionId));

            if (trackChanges)
            {
                source.AppendLine("END IF;");
                source.Outdent();
            }
            // Blocks close in reverse order of opening: the Changed test first, then the outer
            // condition.
            if (!string.IsNullOrEmpty(condition))
            {
                source.AppendLine("END IF;");
                source.Outdent();
            }
            // For an AFTER row trigger PostgreSQL ignores the return value, so NULL is enough.
            source.AppendLine("RETURN NULL;");
            source.AppendLine("END");
            source.Outdent();
            source.Outdent();
            source.AppendLine("$BODY$");
            source.Indent();
            source.AppendLine("LANGUAGE plpgsql VOLATILE COST 100;");
            source.Outdent();
            // The trigger fires after the row change, once per affected row, and calls the
            // function created above.
            source.AppendLine("CREATE TRIGGER " + triggerName + " AFTER " + Constants.AuditProcOperationValues(operation) + " ON " + this.GetTableFullyQualifiedName(table));
            source.Indent();
            source.AppendLine("FOR EACH ROW EXECUTE PROCEDURE " + triggerName + "();");
            return source.Content;
        }

        public override string QuoteStart { get { return ""; } }
        public override string QuoteEnd { get { return ""; } }
        public override string NowCode { get { return "now()"; } }
        /// <summary>
        /// Converts the current timestamp to UTC wall-clock time rather than the session time zone.
        /// </summary>
        public override string NowCodeUTC { get { return "now() at time zone 'utc'"; } }

        /// <summary>
        /// Prefixes the column with the trigger's NEW record; GetOldName does the same with OLD.
        /// </summary>
        public override string GetNewName(string name)
        {
            return "NEW." + name;
        }

        public override string GetOldName(string name)
        {
            return "OLD." + name;
        }

        /// <summary>
        /// Node text is compared in upper case, so matching ignores case. V_BOOLEAN yields its
        /// first child's raw text. C_ISTRUE is dropped and its first child converted recursively.
        /// Every other node goes to the base conversion.
        /// </summary>
        public override string GetConvertedCondition(Antlr.Runtime.Tree.ITree tree, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES mode, AuditAttributeCollection auditAttributes)
        {
            string nodeText;
            nodeText = tree.Text.ToUpper();
            if (nodeText == "V_BOOLEAN")
                return tree.GetChild(0).Text; //Return parameter without V_BOOLEAN();
            else if (nodeText == "C_ISTRUE")
                return this.GetConvertedCondition(tree.GetChild(0), mode, auditAttributes);
            return base.GetConvertedCondition(tree, mode, auditAttributes);
        }
    }
}
