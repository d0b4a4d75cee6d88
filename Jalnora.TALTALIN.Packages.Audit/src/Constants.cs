/*
 * Holds the fixed names, placeholder tokens, script and import file names, and database platform
 * instances used by the audit package, and extends a base constants class so both sets are reached
 * through one type. Most members are compile-time constants. The static readonly members are set
 * once at type initialization, in the order they appear in the file. Two overloaded helpers
 * convert between the three-value operation enum and strings: one parses a code name into the
 * enum, and the other turns an enum value into a word. Version text and generated-by banners are
 * built from the executing assembly and the current clock.
 */
using System;
using System.Reflection;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.TALTALIN.Packages.Audit
{
    /// <summary>
    /// Inherits the base constants class, so callers can read base members through this type as
    /// well.
    /// </summary>
    public class Constants : LanviRa.Utils.Constants
    {
        // Parameters for Knowledge Base procedures - Legacy naming !!! DON'T CHANGE !!!
        // going against the naming standards is intentional. otherwise it will be a breaking change.
        public const string INSERT_TRIGGER_NAME = "InsertTriggerName";
        public const string UPDATE_TRIGGER_NAME = "UpdateTriggerName";
        public const string DELETE_TRIGGER_NAME = "DeleteTriggerName";
        public const string SET_ATTRIBUTE_DESCRIPTION = "SetAttributeDescription";
        public const string TableMetadataProcedureName = "TableMetadataProcedureName";
        public const string AUDIT_PROC_TYPE_PROPERTY = "AuditProcType";

        // Keywords for process
        public const string AuditedDatabaseKeyword = "<AuditedDB>";
        public const string AnalyzerDatabaseKeyword = "<AnalyzerDB>";

        // Scripts
        public const string ScriptsDirectory = "AuditScripts";

        /// <summary>
        /// Script file names are combined with nothing here; each is a bare file name, and any
        /// directory such as ScriptsDirectory must be joined by the caller.
        /// </summary>
        public const string CreateAllTriggersFileName = "TALTALINAuditCreateAllTriggers.sql";
        public const string ReorganizationFileName = "TALTALINAuditReorganization.sql";
        public const string DropAllTriggersFileName = "TALTALINAuditDropAllTriggers.sql";


        public const string ProcedureTypeCreateTrigger = "CreateTriggerProc";
        public const string ProcedureTypeDbmsTrigger = "DbmsTriggerProc";

        // Supported platforms
        public static readonly AuditDBMS PLATFORM_SQLSERVER = new SQLServer();
        public static readonly AuditDBMS PLATFORM_MYSQL = new MySQL();
        public static readonly AuditDBMS PLATFORM_DB2400 = new DB2400();
        public static readonly AuditDBMS PLATFORM_ORACLE = new Oracle();
        public static readonly AuditDBMS PLATFORM_POSTGRESQL = new PostgreSQL();
        public static readonly AuditDBMS PLATFORM_DB2UDB = new DB2UDB();
        public static readonly AuditDBMS PLATFORM_OTHERSQL = new UserDefinedDBMS();

        /// <summary>
        /// Static field initializers run in the order they appear in the file, so the platform
        /// fields above are already assigned here; moving this array above them would fill it with
        /// nulls. Entry order is the listing order.
        /// </summary>
        public static readonly AuditDBMS[] SupportedPlatforms = new AuditDBMS[] {PLATFORM_SQLSERVER,
                                                                                 PLATFORM_MYSQL,
                                                                                 PLATFORM_DB2400,
                                                                                 PLATFORM_ORACLE,
                                                                                 PLATFORM_POSTGRESQL,
                                                                                 PLATFORM_DB2UDB,
                                                                                 PLATFORM_OTHERSQL};

        public const string AuditDataStoreName = "TALTALINAudit";
        public const string DataViewPlatform_Schema = "SCHEMA";
        public const string DataViewPlatform_Name = "NAME";
        public const string DataViewPlatform_ExternalName = "EXTNAM";


        /// <summary>
        /// Verbatim strings, so each backslash is a literal separator between category levels.
        /// </summary>
        public static readonly string TransactionAttributePropertiesCategory = @"Transaction\TALTALIN Audit";
        public static readonly string TablePropertiesCategory = @"Table\TALTALIN Audit";

        public static readonly string AuditPreferences = "TALTALIN Audit";
        /// <summary>
        /// Derived from AuditPreferences, e.g. "TALTALIN Audit\Naming". Renaming the root moves all
        /// three subcategories.
        /// </summary>
        public static readonly string AuditPreferencesNamingCategory = AuditPreferences + @"\Naming";
        public static readonly string AuditPreferencesPlatformCategory = AuditPreferences + @"\Platforms";
        public static readonly string AuditPreferencesCompatibilityCategory = AuditPreferences + @"\Compatibility";

        public const string HAS_AUDIT_INSERT = "AuditInsert";
        public const string HAS_AUDIT_UPDATE = "AuditUpdate";
        public const string HAS_AUDIT_DELETE = "AuditDelete";
        public const string INSERT_CONDITION = "AuditInsertCondition";
        public const string UPDATE_CONDITION = "AuditUpdateCondition";
        public const string DELETE_CONDITION = "AuditDeleteCondition";
        public const string AUDIT_UPDATE_WITH_NO_CHANGES = "AuditUpdateWithNoChanges";
        /// <summary>
        /// Placeholder for an action word; the delete action's word is "Drop", not "Delete".
        /// </summary>
        public const string ReplaceWithActionName = "<Command>";
        public const string ActionCreate = "Create";
        public const string ActionDelete = "Drop";

        // Keywords for Trigger sp parser
        public const string REPLACE_WITH_TABLENAME_KEYWORD = "<Table>";
        public const string ReplaceWithTriggerName = "<Trigger>";
        public const string REPLACE_WITH_DBMSNAME_KEYWORD = "<Dbms>";
        public const string REPLACE_WITH_OPERATION_KEYWORD = "<Operation>";

        /// <summary>
        /// INS is the first member and so has the value 0, which is also the default value of this
        /// enum.
        /// </summary>
        public enum AUDIT_PROC_DBMS_OPERATION_VALUES
        {
            INS,
            UPD,
            DLT
        }

        /// <summary>
        /// NoInlining keeps the runtime from inlining this method into its callers.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static AUDIT_PROC_DBMS_OPERATION_VALUES AuditProcOperationValues(string value)
        {
            // The result of TryParse is ignored. When parsing fails, the out value is the enum
            // default, so "xyz" gives INS. The match is case-sensitive, so "upd" also fails and
            // gives INS. Numeric text is accepted: "1" gives UPD, and "7" gives an undefined value
            // 7.
            Enum.TryParse(value, out AUDIT_PROC_DBMS_OPERATION_VALUES operation);

            return operation;
        }

        /// <summary>
        /// Reverse mapping from an enum value to a word. It does not round-trip with the parser
        /// above, which expects the code names such as "UPD" rather than "Update".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string AuditProcOperationValues(AUDIT_PROC_DBMS_OPERATION_VALUES operation)
        {
            if (operation == AUDIT_PROC_DBMS_OPERATION_VALUES.INS)
            {
                return "Insert";
            }
            if (operation == AUDIT_PROC_DBMS_OPERATION_VALUES.UPD)
            {
                return "Update";
            }
            if (operation == AUDIT_PROC_DBMS_OPERATION_VALUES.DLT)
            {
                return "Delete";
            }

            // Reached for any value outside the three members, such as the 7 parsed from "7"
            // above, so callers get an empty string rather than an exception.
            return string.Empty;
        }


        //Objects
        public const string AuditedKnowledgeBase = "Audited Knowledge Base";
        public const string AuditedDatabase = "Audited database";
        public const string AnalyzerKnowledgeBase = "Analyzer Knowledge Base";

        public const string AnalyzerKbTheme = "TALTALINOrion";
        public const string AnalyzerKbMasterPage = "K2BWWMasterPageOrion";
        /// <summary>
        /// Built once at type initialization from the constant above, so both always name the same
        /// master page.
        /// </summary>
        public static readonly QualifiedName AnalyzerKbMasterPageQN = new QualifiedName(AnalyzerKbMasterPage);
        /// <summary>
        /// A regular string, so each doubled backslash becomes a single path separator in the
        /// value.
        /// </summary>
        public const string AuditInstallDirectory = "Packages\\LanviRa\\Audit";
        public const string AnalyzerKbInitialXpz = "TALTALINAuditAnalyzerOrion.xpz";
        public const string AnalyzerKbInitialXpzNoToolsA = "TALTALINAuditAnalyzerNoTools-a.xpz"; //In this step we import the UCs into the analyzer KB
        public const string AnalyzerKbInitialXpzNoToolsB = "TALTALINAuditAnalyzerNoTools-b.xpz"; //In this step we import everything else
        public const string AuditEntityTabXpz = "TALTALINAuditEntityTab.xpz";
        public const string AuditBasicObjectsXpz = "TALTALINAuditBasicObjects.xpz";
        public const string DataViewsToAnalyzer_AuditXpz = "DataViewsToAnalyzer-Audit.xpz";
        public const string DataViewsToAnalyzer_EntityTabsXpz = "DataViewsToAnalyzer-EntityTab.xpz";
        /// <summary>
        /// An archive, unlike the .xpz import files listed above it.
        /// </summary>
        public const string UserControlsNoToolsFile = "UserControlsNoTools.zip";

        public const string ActivityLogDatabase = "Activity Log Database";
        /// <summary>
        /// The -a and -b files form pairs, like the analyzer pair above that has step comments.
        /// </summary>
        public const string ActivityLogXpzA = "TALTALINActivityLogObjects-a.xpz";
        public const string ActivityLogXpzB = "TALTALINActivityLogObjects-b.xpz";
        public const string DataViewsToActivityLogXpz = "DataViewsToActivityLog.xpz";
        public const string ActivityLogAnalyzerXpz = "TALTALINActivityLogAnalyzerObjects.xpz";
        public const string ActivityLogAnalyzerNoToolsXpzA = "TALTALINActivityLogAnalyzerObjectsNoTools-a.xpz";
        public const string ActivityLogAnalyzerNoToolsXpzB = "TALTALINActivityLogAnalyzerObjectsNoTools-b.xpz";

        //TALTALIN Audit version
        public const string AuditVersionNo = "8.0";
        public static readonly string AuditFullVersionText = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// An expression-bodied property, so the text is rebuilt on each read from the cached
        /// version string.
        /// </summary>
        public static string GeneratedByComment => @"Program generated by TALTALIN Audit (" + AuditFullVersionText + ")";
        /// <summary>
        /// Uses local time with long date and time formats from the current culture. The clock is
        /// read on each access, so two reads give different text.
        /// </summary>
        public static string GeneratedByWithTimestampComment => string.Concat(GeneratedByComment, @" on ", DateTime.Now.ToLongDateString(), @" ", DateTime.Now.ToLongTimeString());


        //LanviRa minimum supported version.
        public const string LanviRaMinimumVersion = "13.1";
        /// <summary>
        /// Built from AuditVersionNo and LanviRaMinimumVersion, so it stays in step with
        /// those constants. Example: "TALTALIN Audit 8.0 ... version 13.1 or higher".
        /// </summary>
        public static readonly string WrongLanviRaVersionMessageText = "TALTALIN Audit " + AuditVersionNo + " is not supported in this version of TALTALIN Tools.\n\nPlease update TALTALIN Tools to version " + LanviRaMinimumVersion + " or higher and retry.";
    }
}
