/*
 * Defines a property that chooses between UTC and server time for live records, limited to the
 * choices the model's default DBMS can produce. One shared iterator lists the supported choices
 * from the DBMS's now-expressions. The default resolver proposes a value from the model's datetime
 * storage timezone and falls back to the first supported choice. The valid resolver rejects values
 * that are not supported and reports an error.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Properties;
using LanviRa.Utils;

#endregion

namespace Jalnora.TALTALIN.Packages.Audit
{
    public class LiveRecordsTimezoneProperty : Property<LiveRecordsTimeZones>
    {
        /// <summary>
        /// Yields UTC before Server, so the default resolver's fallback prefers UTC; a DBMS with
        /// neither code yields an empty sequence.
        /// </summary>
        private static IEnumerable<LiveRecordsTimeZones> ValidValues(AuditDBMS dbms)
        {
            if (dbms.NowCodeUTC != null)
                yield return LiveRecordsTimeZones.UTC;
            if (dbms.NowCode != null)
                yield return LiveRecordsTimeZones.Server;
        }

        public new static readonly LiveRecordsTimezoneProperty Instance = new LiveRecordsTimezoneProperty();

        private class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                KBModel model = Model(properties);
                // A storage timezone that renders as "0000" proposes UTC; any other value, or a
                // null anywhere along the chain, proposes Server.
                if (MODEL.GetDateTimeStorageTimezone(model?.Environment?.TargetModel)?.ToString() == "0000")
                    value = LiveRecordsTimeZones.UTC;
                else
                    value = LiveRecordsTimeZones.Server;
                AuditDBMS dbms = Context.GetDefaultDBMS(model);
                if (!ValidValues(dbms).Contains((LiveRecordsTimeZones)value))
                {
                    // If the DBMS supports only Server, a proposed UTC becomes Server; with no
                    // supported choice, FirstOrDefault gives the enum's default value.
                    value = ValidValues(dbms).FirstOrDefault();
                }
                // Reports that a default was supplied in every case, even after the fallback.
                return true;
            }

            public string[] GetDependencies()
            {
                return EmptyStringArray;
            }
        }

        private class LocalValidResolver : IValidResolver
        {
            public string[] GetDependencies()
            {
                return EmptyStringArray;
            }

            public bool IsValid(IPropertyBag propertyBag, object value)
            {
                if (!(value is LiveRecordsTimeZones))
                    return false;
                LiveRecordsTimeZones timeZone = (LiveRecordsTimeZones)value;
                KBModel model = Model(propertyBag);
                AuditDBMS dbms = Context.GetDefaultDBMS(model);
                if (ValidValues(dbms).Contains(timeZone)) 
                    return true;
                
                // The unsupported value is written to the output error channel, naming the DBMS
                // and this property, before it is rejected.
                TALTALINOutput.Error(string.Format(Resources.DbmsDoesNotSupportThisDatetimeStorageTimezoneValue, dbms.Description, Instance.DisplayName), null);
                return false;
            }
        }
    }
}
