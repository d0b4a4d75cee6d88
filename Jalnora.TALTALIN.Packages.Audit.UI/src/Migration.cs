using System;
using System.Windows.Forms;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.K2BAudit.Entities;
using Settings = Jalnora.TALTALINAudit.Entities.Settings;
using Jalnora.Udm.Framework;
using K2BPackage = LanviRa.Utils.Context;

namespace Jalnora.TALTALIN.Packages.Audit.UI
{
    /// <summary>
    /// This class represents a proxy to allow backward compatibility
    /// </summary>
    public static class Migration
    {
        /// <summary>
        /// Minimum object designer package version from which the migration can be done
        /// </summary>
        public const string MinimumVersionToMigrate = "13.1";

        /// <summary>
        /// The application is in a previous version of K2BAudit that is still working. It requires prior migration.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void Migrate()
        {
            // Runs only when the settings report the older audit setup.
            if (Settings.Instance.NeedsMigration)
            {
                // Cancel is the default button, so pressing Enter declines the migration; nothing
                // changes unless the user explicitly picks OK.
                if (MessageBox.Show("This Knowledge Base version needs to be migrated to K2B Audit 8.0.\n\nChoose Ok to migrate this version to K2B Audit 8.0, or Cancel.", "K2B Audit migration", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.OK)
                {
                    if (K2BPackage.ObjectDesignerPackage.IsInstalled)
                    {
                        // The version check compares each dot-separated part numerically:
                        // "13.10" passes against "13.1", and "9.0" does not.
                        if (Version.TryParse(K2BPackage.ObjectDesignerPackage.Version, out Version version) && version >= new Version(MinimumVersionToMigrate))
                        {
                            Settings.Instance.Migrate();
                        }
                        else
                        {
                            MessageBox.Show(Constants.WrongLanviRaVersionMessageText, "K2B Audit requirements", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    else
                    {
                        // Without the design package installed there is no version to check, so
                        // migration runs directly.
                        Settings.Instance.Migrate();
                    }
                }
            }
        }

    }
}
