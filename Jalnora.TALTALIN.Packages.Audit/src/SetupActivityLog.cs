/*
 * Sets up activity-log auditing for a knowledge base model in four static steps, and three of them
 * report success without doing anything. AnalyzerDatabase asks the model's default audit DBMS to
 * write its activity-log initialization commands into a SQL script file. If that produced
 * something, it either builds and runs the matching procedure or prints warnings on how to run the
 * script by hand. Its result is the output's success flag.
 */
using System;
using System.IO;
using Jalnora.Architecture.Common.Objects;
using System.Runtime.CompilerServices;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common;
using Jalnora.K2BAudit.Entities;
using Jalnora.Common.Location;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Location;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{	
   public static class SetupActivityLog
   {
		#region Methods

        /// <summary>
        /// NoInlining stops the JIT from folding this method into its callers; all four steps carry
        /// it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AuditedKB(KBModel model)
        {
            // Ignores the model and reports success unconditionally.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AnalyzerKB(KBModel model)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AnalyzerDatabase(KBModel model, bool forceExec = false)
        {
            // The finally block overwrites this before any normal return, so the caller never sees
            // this starting value.
            bool sectionOk = true;
            try
            {
                TALTALINOutput.StartSection("Activity Log Database setup", "Build");
                // This setting decides whether the generated script runs automatically; forceExec
                // can still force execution when it is false.
                bool executeScript = ExecuteAuditedDbInitializationScriptProperty.Instance.GetValue(Jalnora.TALTALINAudit.Entities.Settings.Instance);

                AuditDBMS auditDbms = Context.GetDefaultDBMS(model);

                // The script goes to a fixed file name in the scripts directory. The builder must
                // be opened before InitializeActivityLog writes to it and closed afterwards.
                SqlScriptBuilder builder = new SqlScriptBuilder(LanviRa.Utils.Context.DefaultDataStore, System.IO.Path.Combine(BasicObjects.ScriptsFileFullDirectory, "K2BActivityLogInitializationCommands.sql"));
                builder.OpenLogFile();
                bool initialized = auditDbms.InitializeActivityLog(builder);
                builder.CloseLogFile();

                // When nothing was initialized, nothing runs and no warnings are written; the
                // section just ends.
                if (initialized)
                {
                    // The script file name is turned into a URI for the link in the warning
                    // output; a full path becomes an absolute URI.
                    Uri uri = new Uri(builder.LogFileName, UriKind.RelativeOrAbsolute);
                    Procedure procedure = LanviRa.Utils.CommonObjects.ExecuteActivityLogInitializationScript.GetExisting<Procedure>(model);

                    // For example, a false setting with forceExec true still runs the procedure,
                    // while both false lead to the warnings.
                    if (executeScript || forceExec)
                    {
                        // A missing procedure leaves the script unexecuted here, with no warning.
                        if (procedure != null)
                        {
                            LanviRa.Utils.Context.BuildAndRun(model, procedure.Key);
                        }
                    }
                    else
                    {
                        TALTALINOutput.Warning("Activity Log Database initialization script was created but not executed.");
                        TALTALINOutput.Warning("To manually execute the initialization commands:");
                        // The run-object hint needs the procedure, but the script and setting
                        // hints are always written.
                        if (procedure != null)
                        {
                            TALTALINOutput.Warning(string.Format("- Run object {0} or,", LanviRa.Utils.CommonObjects.ExecuteActivityLogInitializationScript.QualifiedName), new KBObjectPosition(procedure.ProcedurePart));
                        }
                        TALTALINOutput.Warning("- Execute script " + builder.LogFileName + " at a " + auditDbms.Name + " SQL command prompt or,", new UrlPosition(uri.ToString(), uri.ToString()));
                        TALTALINOutput.Warning($"You can also change the value of '{ExecuteAuditedDbInitializationScriptProperty.Instance.DisplayName}' to automatically execute it.",
                            new KBObjectPropertyPosition(Jalnora.TALTALINAudit.Entities.Settings.Instance, ExecuteAuditedDbInitializationScriptProperty.Instance.Name));
                    }
                }
            }
            finally
            {
                TALTALINOutput.EndSection();
                // The returned value comes from TALTALINOutput.Success, read only after EndSection, so
                // it reflects any errors or warnings written during the section, not just whether
                // an exception was thrown.
                sectionOk = TALTALINOutput.Success;
            }

            return sectionOk;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AuditedDatabase(KBModel model)
        {
            // Like AuditedKB, this does nothing and reports success.
            return true;
        }
		#endregion
	}
}
