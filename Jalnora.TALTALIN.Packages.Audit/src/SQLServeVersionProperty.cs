/*
 * Defines an integer-backed property that records which SQL Server version range to target,
 * exposed to callers as the SQLServerVersions enum through typed GetValue and SetValue wrappers.
 * The static SQLServerVersions list is the single table behind the values resolver, which maps
 * display names to enum values in both directions. The visibility resolver shows the property only
 * when the base audited-role check passes and the model's default data store uses the DBMS code
 * held in SqlServerDbms.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Jalnora.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
    public class SQLServeVersionProperty : Property<int>
    {
        private const int SqlServerDbms = 12;

        public static ValuesItem[] SQLServerVersions = 
        {
            new ValuesItem( global::Jalnora.TALTALIN.Packages.Audit.SQLServerVersions.V14AndEarlier, "14 and earlier"),
            new ValuesItem( global::Jalnora.TALTALIN.Packages.Audit.SQLServerVersions.V16AndLater, "16 and later")
        };

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public static new SQLServeVersionProperty Instance = new SQLServeVersionProperty();

        public SQLServerVersions GetValue(IPropertyBag kbobject)
        {
            // Casts the stored int back to the enum; the cast does not check that the int matches
            // a listed member.
            return (SQLServerVersions) base.GetValue(kbobject);
        }

        public void SetValue(IPropertyBag kbobject, SQLServerVersions value)
        {
            base.SetValue(kbobject, (int)value);
        }

        private class MyValuesResolver : IValuesResolver
        {
            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                return SQLServerVersions;
            }

            public object GetValueFromName(string name)
            {
                // Matches names exactly, so a case variant such as "16 And Later" finds no item
                // and yields null.
                ValuesItem v = SQLServerVersions.FirstOrDefault(x => (string)x.Name == name);
                return v != null ? v.Value : null;
            }

            public string GetNameFromValue(object value)
            {
                ValuesItem v = SQLServerVersions.FirstOrDefault(x => x.Value.Equals((SQLServerVersions)value));
                return v != null ? (string)v.Name : null;
            }

            public bool GetNonExclusiveValuesSupported()
            {
                // Only one listed version range can be chosen at a time.
                return false;
            }
        }

        private class MyVisibleResolver : KnowledgeBaseRoleProperty.IsVisibleWhenAuditedRoleResolver
        {
            public override bool IsVisible(IPropertyBag properties)
            {
                return base.IsVisible(properties) && KnowledgeBase.GetDefaultDataStore(KBObjectUtils.GetModel(properties)).Dbms == SqlServerDbms;
            }
        }
    }
}
