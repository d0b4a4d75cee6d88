/*
 * Shares one read-only set of ObjectDefinition values that identify objects by a string name and,
 * for some entries, an explicit ObjClass kind. Other code uses these fields instead of repeating
 * the literal names. The class has no behavior; every field is static readonly and set once by its
 * initializer. Entries are grouped into domains and a data type first, then procedures and panels.
 * Editing a string here changes which object every user of that field refers to.
 */
using Jalnora.Genexus.Common;

namespace LanviRa.Utils
{
    /// <summary>
    /// The class is not declared static, but it holds only static fields, so any instance carries
    /// no state of its own.
    /// </summary>
    public class CommonObjects
    {
        #region Static TALTALIN Objects
        /// <summary>
        /// Each entry in this region passes its kind explicitly, as Domain or SDT, unlike most of
        /// the procedure entries below.
        /// </summary>
        public static readonly ObjectDefinition TALTALINUserCodeDomain = new ObjectDefinition("TALTALINUserCode", ObjClass.Domain);
        public static readonly ObjectDefinition ContextSDT = new ObjectDefinition("TALTALINContext", ObjClass.SDT);
        /// <summary>
        /// These four names carry the "TALTALINAudit." prefix, while the user code domain and the
        /// context SDT above use bare names without a dot.
        /// </summary>
        public static readonly ObjectDefinition EntityId = new ObjectDefinition("TALTALINAudit.EntityId", ObjClass.Domain);
        public static readonly ObjectDefinition TableId = new ObjectDefinition("TALTALINAudit.TableId", ObjClass.Domain);
        public static readonly ObjectDefinition AttributeId = new ObjectDefinition("TALTALINAudit.AttributeId", ObjClass.Domain);
        public static readonly ObjectDefinition DbmsDomain = new ObjectDefinition("TALTALINAudit.Dbms", ObjClass.Domain);
        #endregion

        #region Static TALTALIN Procedures
        /// <summary>
        /// From here on, most entries use the one-argument constructor, so their kind comes from
        /// ObjectDefinition itself rather than from this file.
        /// </summary>
        public static readonly ObjectDefinition TALTALINAuditDatastoreNameProcedure = new ObjectDefinition("TALTALINAudit.DatastoreName");
        public static readonly ObjectDefinition SchemeNameProcedure = new ObjectDefinition("TALTALINAudit.SchemeName");
        public static readonly ObjectDefinition GetFileContentProcedure = new ObjectDefinition("TALTALINAudit.GetFileContent");

        /// <summary>
        /// Reads the set of audited tables and creates audit metadata, kept next to each other
        /// under the same prefix.
        /// </summary>
        public static readonly ObjectDefinition GetAllAuditedTablesProcedure = new ObjectDefinition("TALTALINAudit.GetAllAuditedTables");
        public static readonly ObjectDefinition CreateAuditMetadataProcedure = new ObjectDefinition("TALTALINAudit.CreateAuditMetadata");

        /// <summary>
        /// The create and drop trigger entries form a pair whose names differ only in the leading
        /// verb.
        /// </summary>
        public static readonly ObjectDefinition CreateAllTriggersMainProcedure = new ObjectDefinition("TALTALINAudit.CreateAllTriggersMain");
        public static readonly ObjectDefinition DropAllTriggersMainProcedure = new ObjectDefinition("TALTALINAudit.DropAllTriggersMain");

        /// <summary>
        /// One save procedure exists for each audited level: entity, table and attribute. Two more
        /// save the entity-to-table and table-to-attribute links.
        /// </summary>
        public static readonly ObjectDefinition SaveAuditedEntityProcedure = new ObjectDefinition("TALTALINAudit.SaveAuditedEntity");
        public static readonly ObjectDefinition SaveAuditedTableProcedure = new ObjectDefinition("TALTALINAudit.SaveAuditedTable");
        public static readonly ObjectDefinition SaveEntityTableRelationshipProcedure = new ObjectDefinition("TALTALINAudit.SaveEntityTableRelationship");
        public static readonly ObjectDefinition SaveTableAttributeRelationshipProcedure = new ObjectDefinition("TALTALINAudit.SaveTableAttributeRelationship");
        public static readonly ObjectDefinition SaveAuditedAttributeProcedure = new ObjectDefinition("TALTALINAudit.SaveAuditedAttribute");

        /// <summary>
        /// These four before-commit entries differ only in their trailing DBMS name and carry no
        /// dotted prefix.
        /// </summary>
        public static readonly ObjectDefinition OracleBeforeCommitProcedure = new ObjectDefinition("TALTALINBeforeCommitOracle");
        public static readonly ObjectDefinition DB2UDBBeforeCommitProcedure = new ObjectDefinition("TALTALINBeforeCommitDB2UDB");
        public static readonly ObjectDefinition PostgreSQLBeforeCommitProcedure = new ObjectDefinition("TALTALINBeforeCommitPostgreSQL");
        public static readonly ObjectDefinition SQLServerBeforeCommitProcedure = new ObjectDefinition("TALTALINBeforeCommitSQLServer");
        /// <summary>
        /// The session and context entries also use bare names, matching the context SDT and user
        /// code domain at the top.
        /// </summary>
        public static readonly ObjectDefinition SessionGetProcedure = new ObjectDefinition("TALTALINSessionGet");
        public static readonly ObjectDefinition GetContextProcedure = new ObjectDefinition("TALTALINGetContext");
        public static readonly ObjectDefinition SetContextProcedure = new ObjectDefinition("TALTALINSetContext");
        public static readonly ObjectDefinition AfterConnectProcedure = new ObjectDefinition("TALTALINAfterConnectProcedure");
        /// <summary>
        /// The field name differs from the object it points to. The definition resolves to
        /// "TALTALINAudit.CreateAuditTriggersWeb" and must keep the WebPanel kind.
        /// </summary>
        public static readonly ObjectDefinition MetadataReorganizationWebPanel = new ObjectDefinition("TALTALINAudit.CreateAuditTriggersWeb", Jalnora.Genexus.Common.ObjClass.WebPanel);
        public static readonly ObjectDefinition CreateAuditTriggersMain = new ObjectDefinition("TALTALINAudit.CreateAuditTriggersMain");
        public static readonly ObjectDefinition ExecuteInitializationScript = new ObjectDefinition("TALTALINAudit.ExecuteInitializationScript");
        /// <summary>
        /// This pair passes ObjClass.Procedure explicitly, where similar procedure entries above
        /// leave the kind to the constructor.
        /// </summary>
        public static readonly ObjectDefinition ReorganizationProc = new ObjectDefinition("TALTALINAudit.Reorganization", ObjClass.Procedure);
        public static readonly ObjectDefinition ReorganizeMetadataProc = new ObjectDefinition("TALTALINAudit.ReorganizeMetadata", ObjClass.Procedure);

        /// <summary>
        /// This is the only entry under the "TALTALINLog." prefix.
        /// </summary>
        public static readonly ObjectDefinition ExecuteActivityLogInitializationScript = new ObjectDefinition("TALTALINLog.ExecuteActivityLogInitializationScript");

        /// <summary>
        /// This object and GetDesignSystemOptions use the "LanviRa." prefix instead of the
        /// TALTALIN ones, so renaming either prefix does not cover them.
        /// </summary>
        public static readonly ObjectDefinition InitializeEventTypes = new ObjectDefinition("LanviRa.InitializeEventTypes", ObjClass.Procedure);

        /// <summary>
        /// Both this entry and ExecuteSQL below state the Procedure kind. Their field names drop
        /// the "Procedure" suffix used by the earlier fields.
        /// </summary>
        public static readonly ObjectDefinition GetScriptsDirectory = new ObjectDefinition("TALTALINAudit.GetScriptsDirectory", ObjClass.Procedure);

        public static readonly ObjectDefinition ExecuteSQL = new ObjectDefinition("TALTALINAudit.ExecuteSQL", ObjClass.Procedure);

        /// <summary>
        /// This is the second WebPanel entry, and unlike MetadataReorganizationWebPanel its name
        /// has no dotted prefix.
        /// </summary>
        public static readonly ObjectDefinition TALTALINHomePanel = new ObjectDefinition("TALTALINHome", ObjClass.WebPanel);
        public static readonly ObjectDefinition GetDesignSystemOptions = new ObjectDefinition("LanviRa.GetDesignSystemOptions", ObjClass.Procedure);
        #endregion
    }
}
