/*
 * Brings the audit package's objects in a knowledge base up to the current package version. Do
 * reads the stored version and picks the one matching VersionUpgrade from a fixed table. Around
 * that upgrade it refreshes the module, the resources and the activity-log definitions. Each
 * VersionUpgrade lists XPZ files per object group, and Apply imports the groups that the knowledge
 * base's audit and activity-log roles call for, in order, stopping after the first failed import.
 * The stored version is set to current only when Apply succeeds, or straight away when the stored
 * version matches no table entry.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using LanviRa.Utils;
using Jalnora.Architecture.Common.Objects;
using Jalnora.K2BAudit.Entities;
using Settings = Jalnora.TALTALINAudit.Entities.Settings;
using System.Security.Policy;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.BL.Framework;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework;

namespace Jalnora.TALTALIN.Packages.Audit.Versioning
{
	/// <summary>
	/// Runs the upgrade as a Threading task; Task is the entry point and hands the context model to
	/// Do.
	/// </summary>
	public class Upgrade : Threading
	{
		/// <summary>
		/// The parameters are ignored; the result is whatever Do reports for the current context
		/// model.
		/// </summary>
		public override bool Task(params object[] parameters)
		{
			return Do(Context.Model);
		}
#pragma warning restore 1591

		/// <summary>
		/// Do searches this table by FromVersion. Each entry upgrades directly from its own version
		/// to the current one, so at most one entry is applied per run. Supporting another old
		/// version needs an entry whose FromVersion equals the version string that installs of it
		/// stored.
		/// </summary>
		private static VersionUpgrade[] VersionUpgrades = new VersionUpgrade[]
		{
			new From60(),
			new From61(),
			new From62(),
			new From63(),
			new From70()
		};

		/// <summary>
		/// Applies at most one VersionUpgrade and returns true if the upgrade or any refresh
		/// reported true.
		/// </summary>
		public static bool Do(KBModel model)
		{
			// Check for the proper versions
			int index = Array.FindIndex(VersionUpgrades, x => x.FromVersion == K2BAuditVersionProperty.GetValue());
			// A stored version that matches no entry is not upgraded. The version is only stamped
			// as current and true is returned, and every refresh below is skipped.
			if (index < 0)
			{
				return SetVersionToCurrent();
			}
			// Clears the default output window so the import sections that Apply writes start from
			// an empty log.
			TALTALINOutput.Clear(TALTALINOutput.DefaultWindow);
			bool ret = false;
			// Each step makes the call first and ORs with ret afterwards. Every refresh therefore
			// runs regardless of earlier results, while ret records whether any of them returned
			// true.
			ret = KBObjectUtils.UpdateGeneXusModule(model) || ret;
			ret = Integration.UpdateAllResources(model) || ret;
			VersionUpgrade upgrade = VersionUpgrades[index];
			// Upgrade this version
			if (upgrade.Apply(model))
			{
				// The version is stamped on the model's settings and saved only when Apply reports
				// success. If Apply fails, the old version stays, so the same entry is chosen
				// again on the next run.
				ret = true;
				SetVersionToCurrent(Settings.Get(model));
				Settings.Get(model).ForcedSave();
			}
			// These activity-log refreshes and the language version check run whether or not Apply
			// succeeded. The language check is not assigned to ret, so it never changes the
			// result.
			ret = ActivityLog.UpdateEntryClassDomain(model) || ret;
			ret = ActivityLog.UpdateContextSDT(model) || ret;
			Language.Versioning.Instance.CheckActiveLanguagesVersions(model);
			return ret;
		}

		/// <summary>
		/// Set knowledge base version to current
		/// </summary>
		public static bool SetVersionToCurrent()
		{
			// Uses Settings.Instance, not the model-specific Settings.Get(model) that Do uses
			// after a successful upgrade.
			Settings settings = Settings.Instance;
			SetVersionToCurrent(settings);
			settings.ForcedSave();
			return true;
		}

		/// <summary>
		/// Set K2Baudit version to current
		/// </summary>
		public static void SetVersionToCurrent(Settings instance)
		{
			// Writes Constants.AuditVersionNo into the given settings only. Callers must save the
			// settings afterwards, as both callers in this class do with ForcedSave.
			K2BAuditVersionProperty.Instance.SetValue(instance, Constants.AuditVersionNo);
		}

#region versions classes

        /// <summary>
        /// Upgrade from 7.0. File names are built from FromVersion, so the basic objects file
        /// resolves to K2BAuditBasicObjects-7.0.xpz.
        /// </summary>
        private class From70 : VersionUpgrade
        {
            public override string FromVersion
            {
                get { return "7.0"; }
            }

            public override string[] AuditObjectsXpz
            {
                get
                {
                    return new string[]
                    {
                        "K2BAuditBasicObjects-" + FromVersion + ".xpz",
                    };
                }
            }

            public override string[] AnalyzerObjectsXpz
            {
                get
                {
                    return new string[]
                    {
                        "K2BAuditAnalyzerOrion-" + FromVersion + ".xpz",
                    };
                }
            }

            public override string[] AnalyzerNoToolsObjectsXpz
            {
                get
                {
                    return new string[]
                    {
                        "K2BAuditAnalyzerNoTools-b-" + FromVersion + ".xpz",
                    };
                }
            }

            /// <summary>
            /// This group has two files, so Apply labels their import sections (A) and (B).
            /// </summary>
            public override string[] ActivityLogObjectsXpz
            {
                get
                {
                    return new string[]
                    {
                        "K2BActivityLogObjects-a-" + FromVersion + ".xpz",
                        "K2BActivityLogObjects-b-" + FromVersion + ".xpz",
                    };
                }
            }

            public override string[] ActivityLogAnalyzerObjectsXpz
            {
                get
                {
                    return new string[]
                    {
                        "K2BActivityLogAnalyzerObjects-" + FromVersion + ".xpz",
                    };
                }
            }

            public override string[] ActivityLogAnalyzerNoToolsObjectsXpz
            {
                get
                {
                    return new string[]
                    {
                        "K2BActivityLogAnalyzerObjectsNoTools-b-" + FromVersion + ".xpz",
                    };
                }
            }
        }

        /// <summary>
        /// Upgrade from 6.3; it overrides every group, with the version written literally into each
        /// file name.
        /// </summary>
        private class From63 : VersionUpgrade
        {
            public override string FromVersion
            {
                get { return "6.3"; }
            }

            public override string[] AuditObjectsXpz
            {
                get
                {
                    return new string[]
                    {
                        "K2BAuditBasicObjects-6.3.xpz",
                    };
                }
            }

            public override string[] AnalyzerObjectsXpz
            {
                get
                {
                    return new string[]
                    {
                        "K2BAuditAnalyzerOrion-6.3.xpz",
                    };
                }
            }

            public override string[] AnalyzerNoToolsObjectsXpz
            {
                get
                {
                    return new string[]
                    {
                        "K2BAuditAnalyzerNoTools-b-6.3.xpz",
                    };
                }
            }

            public override string[] ActivityLogObjectsXpz
            {
                get
                {
                    return new string[]
                    {
                        "K2BActivityLogObjects-a-6.3.xpz",
                        "K2BActivityLogObjects-b-6.3.xpz",
                    };
                }
            }

            public override string[] ActivityLogAnalyzerObjectsXpz
            {
                get
                {
                    return new string[]
                    {
                        "K2BActivityLogAnalyzerObjects-6.3.xpz",
                    };
                }
            }

            public override string[] ActivityLogAnalyzerNoToolsObjectsXpz
            {
                get
                {
                    return new string[]
                    {
                        "K2BActivityLogAnalyzerObjectsNoTools-6.3.xpz",
                    };
                }
            }
        }
        /// <summary>
        /// Upgrade from 6.2; it uses the same file layout as 6.3 with 6.2 names.
        /// </summary>
        private class From62 : VersionUpgrade
        {
            public override string FromVersion
            {
                get { return "6.2"; }
            }

            public override string[] AuditObjectsXpz
            {
                get
                {
                    return new string[]
                    {
                        "K2BAuditBasicObjects-6.2.xpz",
                    };
                }
            }

            public override string[] AnalyzerObjectsXpz
            {
                get
                {
                    return new string[]
                    {
                        "K2BAuditAnalyzerOrion-6.2.xpz",
                    };
                }
            }

            public override string[] AnalyzerNoToolsObjectsXpz
            {
                get
                {
                    return new string[]
                    {
                        "K2BAuditAnalyzerNoTools-b-6.2.xpz",
                    };
                }
            }

            public override string[] ActivityLogObjectsXpz
            {
                get
                {
                    return new string[]
                    {
                        "K2BActivityLogObjects-a-6.2.xpz",
                        "K2BActivityLogObjects-b-6.2.xpz",
                    };
                }
            }

            public override string[] ActivityLogAnalyzerObjectsXpz
            {
                get
                {
                    return new string[]
                    {
                        "K2BActivityLogAnalyzerObjects-6.2.xpz",
                    };
                }
            }

            public override string[] ActivityLogAnalyzerNoToolsObjectsXpz
            {
                get
                {
                    return new string[]
                    {
                        "K2BActivityLogAnalyzerObjectsNoTools-6.2.xpz",
                    };
                }
            }
        }
        /// <summary>
        /// Upgrade from 6.1. The activity-log groups are not overridden, so they fall back to the
        /// empty base arrays, and no activity-log files are imported whatever the activity-log
        /// role.
        /// </summary>
        private class From61 : VersionUpgrade
        {
            public override string FromVersion
            {
                get { return "6.1"; }
            }

            public override string[] AuditObjectsXpz
            {
                get
                {
                    return new string[]
                    {
                        "K2BAuditBasicObjects-6.1.xpz",
                    };
                }
            }

            public override string[] AnalyzerObjectsXpz
            {
                get
                {
                    return new string[]
                    {
                        "K2BAuditAnalyzerOrion-6.1.xpz",
                    };
                }
            }

            public override string[] AnalyzerNoToolsObjectsXpz
            {
                get
                {
                    return new string[]
                    {
                        "K2BAuditAnalyzerOrion-6.1.xpz",
                    };
                }
            }
        }

		/// <summary>
		/// Upgrade from 6.0. Like 6.1, it defines only the audit basic and analyzer files, so its
		/// activity-log imports are empty.
		/// </summary>
		private class From60 : VersionUpgrade
		{
			public override string FromVersion
			{
				get { return "6.0"; }
			}

			public override string[] AuditObjectsXpz
			{
				get
				{
					return new string[]
					{
						"K2BAuditBasicObjects-6.0.xpz",
					};
				}
			}

			public override string[] AnalyzerObjectsXpz
			{
				get
				{
					return new string[]
					{
						"K2BAuditAnalyzerOrion-6.0.xpz",
					};
				}
			}

			public override string[] AnalyzerNoToolsObjectsXpz
			{
				get
				{
					return new string[]
					{
						"K2BAuditAnalyzerNoTools-b-6.0.xpz",
					};
				}
			}
		}

		/// <summary>
		/// Base for one version step: a FromVersion key, six lists of XPZ file names, and Apply,
		/// which imports the lists the knowledge base's roles select.
		/// </summary>
		private abstract class VersionUpgrade
		{
			/// <summary>
			/// These default to empty arrays. A subclass that does not override a group imports
			/// nothing for it, because Apply's loop then runs zero times and leaves ret unchanged.
			/// </summary>
			private readonly string[] auditObjectsXpz = new string[0];
			private readonly string[] analyzerObjectsXpz = new string[0];
			private readonly string[] analyzerNoToolsObjectsXpz = new string[0];
			private readonly string[] activityLogObjectsXpz = new string[0];
			private readonly string[] activityLogAnalyzerObjectsXpz = new string[0];
			private readonly string[] activityLogAnalyzerNoToolsObjectsXpz = new string[0];

			/// <summary>
			/// Do compares this with the stored version string. It must be unique within
			/// VersionUpgrades, because FindIndex returns the first match.
			/// </summary>
			public abstract string FromVersion
			{
				get;
			}

			public virtual string[] AuditObjectsXpz
			{
				get { return auditObjectsXpz; }
			}

			public virtual string[] AnalyzerObjectsXpz
			{
				get { return analyzerObjectsXpz; }
			}

			public virtual string[] AnalyzerNoToolsObjectsXpz
			{
				get { return analyzerNoToolsObjectsXpz; }
			}

			public virtual string[] ActivityLogObjectsXpz
			{
				get { return activityLogObjectsXpz; }
			}

			public virtual string[] ActivityLogAnalyzerObjectsXpz
			{
				get { return activityLogAnalyzerObjectsXpz; }
			}

			public virtual string[] ActivityLogAnalyzerNoToolsObjectsXpz
			{
				get { return activityLogAnalyzerNoToolsObjectsXpz; }
			}

			/// <summary>
			/// Upgrades the target model, from
			/// </summary>
			public bool Apply(KBModel model)
			{
				// Starts true, so a step with nothing to import for the current roles still counts
				// as a success. Each import is written as ret && ImportXPZ, so once one returns
				// false the remaining imports in both switches are skipped and Apply returns
				// false.
				bool ret = true;
				AuditKnowledgebaseRole role = KnowledgeBaseRoleProperty.GetValue();
				ActivityLogKnowledgebaseRole alRole = ActivityLogKbRoleProperty.GetValue();
				string letter = string.Empty;
				// Uses the analyzer lists when the object designer package is installed and the
				// NoTools lists otherwise.
				string[] analyzerXpzs = Context.ObjectDesignerPackage.IsInstalled ? AnalyzerObjectsXpz : AnalyzerNoToolsObjectsXpz;
				// AllRoles imports basic objects and then analyzer objects, Audited imports only
				// basic objects, and Analyzer imports only analyzer objects. Any other role value
				// imports nothing.
				switch (role)
				{
					case AuditKnowledgebaseRole.AllRoles:
						letter = string.Empty;
                        // letter is reset before each loop, so every group's labels restart at
                        // (A).
                        foreach (string f in AuditObjectsXpz)
						{
							// A single file gets an empty label. With several files, the first
							// gets "(A) " and each next one gets the following letter.
							letter = GetNextLetter(AuditObjectsXpz, letter);
                            ret = ret && ImportXPZ(f, "Packages\\LanviRa\\Audit", model, new StringBuilder().Append("Upgrading K2B Audit basic objects ").Append(letter).Append("from version ").Append(FromVersion).Append(".").ToString());
						}
						letter = string.Empty;
						foreach (string f in analyzerXpzs)
						{
							letter = GetNextLetter(analyzerXpzs, letter);
							ret = ret && ImportXPZ(f, "Packages\\LanviRa\\Audit", model, new StringBuilder().Append("Upgrading K2B Audit analyzer objects ").Append(letter).Append("from version ").Append(FromVersion).Append(".").ToString());
						}
						break;
					case AuditKnowledgebaseRole.Audited:
						letter = string.Empty;
						foreach (string f in AuditObjectsXpz)
						{
							letter = GetNextLetter(AuditObjectsXpz, letter);
                            ret = ret && ImportXPZ(f, "Packages\\LanviRa\\Audit", model, new StringBuilder().Append("Upgrading K2B Audit basic objects ").Append(letter).Append("from version ").Append(FromVersion).Append(".").ToString());
						}
						break;
					case AuditKnowledgebaseRole.Analyzer:
						letter = string.Empty;
						foreach (string f in analyzerXpzs)
						{
							letter = GetNextLetter(analyzerXpzs, letter);
							ret = ret && ImportXPZ(f, "Packages\\LanviRa\\Audit", model, new StringBuilder().Append("Upgrading K2B Audit analyzer objects ").Append(letter).Append("from version ").Append(FromVersion).Append(".").ToString());
						}
						break;
				}

				// Makes the same designer-installed choice for the activity-log analyzer lists.
				string[] activityLogAnalyzerXpzs = Context.ObjectDesignerPackage.IsInstalled ? ActivityLogAnalyzerObjectsXpz : ActivityLogAnalyzerNoToolsObjectsXpz;
				// Mirrors the audit switch: AllRoles imports basic and analyzer activity-log
				// objects, Logged imports only basic, and Analyzer imports only analyzer. These
				// section names end without the trailing period that the audit ones have.
				switch (alRole)
				{
					case ActivityLogKnowledgebaseRole.AllRoles:
						letter = string.Empty;
						foreach (string f in ActivityLogObjectsXpz)
						{
							letter = GetNextLetter(ActivityLogObjectsXpz, letter);
							ret = ret && ImportXPZ(f, "Packages\\LanviRa\\Audit", model, "Upgrading K2B Activity Log basic objects " + letter + "from version " + FromVersion);
						}
						letter = string.Empty;
						foreach (string f in activityLogAnalyzerXpzs)
						{
							letter = GetNextLetter(activityLogAnalyzerXpzs, letter);
							ret = ret && ImportXPZ(f, "Packages\\LanviRa\\Audit", model, new StringBuilder().Append("Upgrading K2B Activity Log Analyzer objects (no tools) ").Append(letter).Append("from version ").Append(FromVersion).ToString());
						}
						break;
					case ActivityLogKnowledgebaseRole.Logged:
						letter = string.Empty;
						foreach (string f in ActivityLogObjectsXpz)
						{
							letter = GetNextLetter(ActivityLogObjectsXpz, letter);
							ret = ret && ImportXPZ(f, "Packages\\LanviRa\\Audit", model, new StringBuilder().Append("Upgrading K2B Activity Log basic objects ").Append(letter).Append("from version ").Append(FromVersion).ToString());
						}
						break;
					case ActivityLogKnowledgebaseRole.Analyzer:
						letter = string.Empty;
						foreach (string f in activityLogAnalyzerXpzs)
						{
							letter = GetNextLetter(activityLogAnalyzerXpzs, letter);
							ret = ret && ImportXPZ(f, "Packages\\LanviRa\\Audit", model, new StringBuilder().Append("Upgrading K2B Activity Log Analyzer objects (no tools) ").Append(letter).Append("from version ").Append(FromVersion).ToString());
						}
						break;
				}
				return ret;
			}

			/// <summary>
			/// Gets next letter
			/// </summary>
			/// <param name="current">current, must be empty for the first one</param>
			/// <returns>the next in the sequence</returns>
			public string GetNextLetter(string[] array, string current)
			{
				// Returns an empty label for null or one-element arrays, so a lone file's message
				// reads "...basic objects from version 6.3.".
				if (array == null)
					return string.Empty;
				if (array.Length == 1)
					return string.Empty;
				// An empty or too-short current value starts the sequence at "(A) ".
				if (string.IsNullOrEmpty(current))
					return "(A) ";
				if (current.Length < 2)
					return "(A) ";

				// Adds one to the character inside the parentheses: "(A) " gives "(B) " and "(B) "
				// gives "(C) ". The trailing space keeps the label apart from "from version" in
				// the message.
				return string.Format("({0}) ", (char)(current[1] + 1));
			}


			/// <summary>
			/// Import an XPZ (where XPZs are located, ...)
			/// </summary>
			/// <param name="xpzFileName">Path of the XPZ filename</param>
			/// <param name="model">model that will receive the changes</param>
			/// <param name="sectionName">section name, if any</param>
			/// <returns>true if the model is dirty</returns>
			static private bool ImportXPZ(string xpzFileName, string directory, KBModel model, string sectionName)
			{
				// Starts from the audit import defaults in Utils and then changes two options for
				// upgrade imports.
				ImportOptions importOptions = Utils.DefaultAuditImportOptions;

				// Turns off FailIfCantDelete for these imports.
				importOptions.FailIfCantDelete = false;
				// Replaces the default import type with one built from NeverOverwriteObjects.
				importOptions.ImportType = new LanviRa.Utils.ImportExport.ImportAllButTheseImportType(LanviRa.Utils.ImportExport.NeverOverwriteObjects);
				// The directory is the relative Packages\LanviRa\Audit path passed by every
				// caller. The result goes back to Apply unchanged, and a false there stops all
				// later imports.
				return LanviRa.Utils.ImportExport.ImportXPZ(xpzFileName, directory, model, importOptions, sectionName);
			}
		}
#endregion versions classes
	}
}
