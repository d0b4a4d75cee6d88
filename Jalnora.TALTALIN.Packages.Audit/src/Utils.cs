/*
 * Works out from two role properties whether the knowledge base is audited, activity-logged or an
 * analyzer, and supplies two import option presets. It also defines a list item that wraps a
 * Transaction and compares by its qualified name. The Utils properties call GetValue on each
 * access, so their results follow the current settings. IsAudited checks only the audit role, read
 * from either the shared settings instance or a given property bag. AuditTransactionListItem
 * shows, compares and hashes by the transaction's qualified name, ignoring case under the current
 * culture.
 */
using System;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using LanviRa.Utils;
using Jalnora.Architecture.Common.Services;
using K2BAuditEntities = Jalnora.TALTALINAudit.Entities;


namespace Jalnora.TALTALIN.Packages.Audit
{
    public class Utils
    {
        public static bool IsAuditActive
        {
            get
            {
                // True when either role holds any value other than its enum's default, whichever
                // role that is.
                return KnowledgeBaseRoleProperty.GetValue() != default(AuditKnowledgebaseRole) || ActivityLogKbRoleProperty.GetValue() != default(ActivityLogKnowledgebaseRole);
            }
        }
        public static bool IsAuditedOrLoggedKb
        {
            get
            {
                AuditKnowledgebaseRole roleAudit = KnowledgeBaseRoleProperty.GetValue();
                ActivityLogKnowledgebaseRole roleActivity = ActivityLogKbRoleProperty.GetValue();

                // Only the Audited and Logged roles count here; the Analyzer roles are checked
                // separately by IsAnalyzerKB.
                return roleAudit == AuditKnowledgebaseRole.Audited || roleActivity == ActivityLogKnowledgebaseRole.Logged;
            }
        }
        public static bool IsAnalyzerKB
        {
            get
            {
                AuditKnowledgebaseRole roleAudit = KnowledgeBaseRoleProperty.GetValue();
                ActivityLogKnowledgebaseRole roleActivity = ActivityLogKbRoleProperty.GetValue();
                return roleAudit == AuditKnowledgebaseRole.Analyzer || roleActivity == ActivityLogKnowledgebaseRole.Analyzer;
            }
        }
        public static bool IsAudited()
        {
            return IsAudited(K2BAuditEntities.Settings.Instance);
        }
        public static bool IsAudited(IPropertyBag properties)
        {
            AuditKnowledgebaseRole kbRole = KnowledgeBaseRoleProperty.Instance.GetValue(properties);
            // AllRoles also counts as audited here, a role that IsAuditedOrLoggedKb does not
            // check.
            return (kbRole== AuditKnowledgebaseRole.Audited || kbRole == AuditKnowledgebaseRole.AllRoles) ;
        }
        public static ImportOptions DefaultAuditImportOptions
        {
            get
            {
                // Each get builds a new instance, so a caller may change the result without
                // affecting later reads.
                ImportOptions options = new ImportOptions();
                options.AutomaticBackup = false;
                options.IdentityType = ImportOptions.ObjectIdentityType.IdentityByGuidAndLevelName;
                options.ImportType = ImportType.AllObjects;
                options.ClassConflicts = ImportOptions.ThemeClassConflict.OverwriteTablesAndResolveTransactionConflicts;
                options.ThemeImportBehavior = ImportOptions.ThemeOptions.DoNotImportCustomization;
                return options;
            }
        }

        public static ImportOptions DoNotOverwriteImportOptions
        {
            get
            {
                // Starts from a fresh default preset and changes only the import type, so existing
                // objects are left untouched.
                ImportOptions options = DefaultAuditImportOptions;
                options.ImportType = ImportType.OnlyNewObjects;
                return options;
            }
        }
    }

    public class AuditTransactionListItem
    {
        public readonly Transaction Transaction;
        
        public override string ToString()
        {
            return Transaction.QualifiedNameString;
        }
        public AuditTransactionListItem(Transaction transaction)
        {
            // Null is rejected up front because ToString, Equals and GetHashCode all dereference
            // Transaction.
            if (transaction == null)
                throw new ArgumentException("A TransactionItem cannot be created with a null transaction.");
            Transaction = transaction;
        }
        public override bool Equals(object obj)
        {
            // Two wrappers are equal when their transactions' qualified names differ only by case
            // under the current culture.
            return obj is AuditTransactionListItem &&
                string.Compare(ToString(), ((AuditTransactionListItem)obj).ToString(), StringComparison.CurrentCultureIgnoreCase) == 0;
        }
        /// <summary>
        /// The hash comes from the same name and comparison used by Equals, so items that
        /// compare equal hash alike in hashed collections.
        /// </summary>
        public override int GetHashCode()
        {
            return StringComparer.CurrentCultureIgnoreCase.GetHashCode(ToString());
        }
    }
}
