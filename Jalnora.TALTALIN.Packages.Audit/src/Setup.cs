/*
 * Sets up the audit package for a pair of knowledge bases: the audited one and its analyzer.
 * AuditedKB writes the initialization SQL script, then runs its checks in order and stops at the
 * first one that fails. Along the way it aligns the schemas of analyzer data views and the
 * environment's after-connect and before-commit procedure references. GetCurrentKbInformation
 * captures the audited KB's environment, language, roles and datastore properties into a
 * KbInformation value. InitializeAnalyzerKB copies that value onto a new analyzer KB, imports
 * analyzer objects through AnalyzerKB and stores each KB's directory in the other's settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Location;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Location;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils;
using KnowledgeBase = LanviRa.Utils.KnowledgeBase;

namespace Jalnora.TALTALIN.Packages.Audit
{
	/// <summary>
	/// Holds no fields of its own; shared state is read from Context, the property singletons and
	/// the active environment, and progress is reported through TALTALINOutput sections.
	/// </summary>
	public static class Setup
	{
		/// <summary>
		/// The script is created before any check, so it is written even when a later check stops
		/// setup; its own boolean result is not used here.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		static public bool AuditedKB(KBModel model)
		{
			AuditDBMS defaultDBMS = Context.GetDefaultDBMS(model);
			CreateInitializationScript(model, defaultDBMS);
			bool result = true;
			// The role is read once, and the datastore and data view block below runs only when
			// the KB is already Audited.
			AuditKnowledgebaseRole oldRole = KnowledgeBaseRoleProperty.GetValue();
			TALTALINOutput.StartNestedSection("Audited Knowledge Base initialization");

			// The do/while(false) runs once and lets each failing check break straight to the
			// final return with result set to false.
			do
			{
				if (oldRole == AuditKnowledgebaseRole.Audited)
				{
					if (Context.AuditDatastore == null)
					{
						// The new datastore has no working connection yet, so setup ends here and
						// asks the user to fill in its properties before retrying.
						Context.CreateAuditDatastore();
						TALTALINOutput.Error("'TALTALINAudit' datastore did not exist and was created.\n\nPlease edit its connection properties to assure connectivity and retry this operation.");
						result = false;
						break;
					}

					CheckFixedAnalyzerDatabaseSchema(defaultDBMS);
					if (defaultDBMS.SupportsSchema)
					{
						string analyzerSchema = AuditDBMS.GetAnalyzerSchema(model);
						ObjectDefinition[] analyzedDataViews = BasicObjects.AuditedDataViewsToAnalyzerTables;
						for (int i = 0; i < analyzedDataViews.Length; i++)
						{
							// Entries that are missing from the model or are not data views are
							// skipped.
							DataView dataView = analyzedDataViews[i].Get(model) as DataView;
							if (dataView == null)
								continue;

							// Clearing Dirty first means only a real schema change below marks the
							// structure dirty; Save is still called for every data view found.
							dataView.Dirty = false;
							using (IEnumerator<Jalnora.Genexus.Common.Parts.DataViewStructurePlatform> platforms = dataView.DataViewStructure.Platforms.GetEnumerator())
							{
								// Only the first platform whose DBMS matches the default one is
								// examined. Nothing changes if that platform does not use external
								// names or already has the analyzer schema. Example: analyzer
								// schema "AN" and platform SCHEMA "DBO" leads to SCHEMA "AN", a
								// dirty structure and a warning.
								while (platforms.MoveNext())
								{
									Jalnora.Genexus.Common.Parts.DataViewStructurePlatform platform = platforms.Current;
									if (platform.Dbms != (int)defaultDBMS.DbmsType)
										continue;
									if (!LanviRa.Utils.PropertiesDefinition.UseExternalNameProperty.Instance.GetValue(platform.Properties))
										break;
									if (String.Equals(platform.Properties.GetPropertyValue<string>("SCHEMA"), analyzerSchema))
										break;
									platform.Properties.SetPropertyValue("SCHEMA", analyzerSchema);
									dataView.DataViewStructure.Dirty = true;
									TALTALINOutput.Warning($"Schema changed to '{analyzerSchema}' in platform {platform.Description} of Data view '{dataView.QualifiedNameString}'.");
									break;
								}
							}
							dataView.Save();
						}
					}
				}

				// This check runs for every role and compares the audit DBMS with the DBMS of the
				// default datastore.
				if ((int)defaultDBMS.DbmsType != LanviRa.Utils.Context.DefaultDataStore.Dbms)
				{
					TALTALINOutput.Error($"The DBMS '{defaultDBMS.Name}' specified in the K2BAudit datastore must equal the one in the {LanviRa.Utils.Context.DefaultDataStore.Category.Name} datastore. Please review K2BAudit datastore properties and retry.");
					result = false;
					break;
				}

				// The role test comes before the database name comparison, so
				// Context.AuditDatastore is only dereferenced when the Audited branch above has
				// already made sure it exists.
				if (defaultDBMS.AuditAndAnalyzerMustBeInSameDatabase && oldRole == AuditKnowledgebaseRole.Audited
					&& LanviRa.Utils.PropertiesDefinition.DatastoreDatabaseNameProperty.Instance.Value != LanviRa.Utils.PropertiesDefinition.DatastoreDatabaseNameProperty.Instance.GetValue(Context.AuditDatastore.Properties))
				{
					TALTALINOutput.Error($"'{defaultDBMS.Name}' requires that property '{LanviRa.Utils.PropertiesDefinition.DatastoreDatabaseNameProperty.Instance.DisplayName}' in datastores '{LanviRa.Utils.Context.DefaultDataStore.Category.Name}' and 'K2BAudit' have the same value. Please review both datastores' properties and retry.");
					result = false;
					break;
				}

				if (!defaultDBMS.CheckEnvironment())
				{
					result = false;
					break;
				}

				GxGenerator defaultEnvironment = LanviRa.Utils.Context.ActiveEnvironment;
				// When GetExisting yields no procedure, SetKBObjectReferenceProperty leaves the
				// property unchanged and returns false, and that result is ignored here.
				if (defaultDBMS.AfterConnectProcedure != null)
					SetKBObjectReferenceProperty(defaultDBMS.AfterConnectProcedure.GetExisting<Jalnora.Genexus.Common.Objects.Procedure>(model), LanviRa.Utils.PropertiesDefinition.AfterConnectProcedureProperty.Instance, defaultEnvironment, model);
				else
					ResetKBObjectReferenceProperty(LanviRa.Utils.PropertiesDefinition.AfterConnectProcedureProperty.Instance, defaultEnvironment);

				// The before-commit reference is kept only while the AuditLUW setting is on;
				// otherwise any existing value is cleared.
				if (defaultDBMS.BeforeCommitProcedure != null && AuditLUWProperty.Instance.GetValue())
					SetKBObjectReferenceProperty(defaultDBMS.BeforeCommitProcedure.GetExisting<Jalnora.Genexus.Common.Objects.Procedure>(model), LanviRa.Utils.PropertiesDefinition.BeforeCommitProcedureProperty.Instance, defaultEnvironment, model);
				else
					ResetKBObjectReferenceProperty(LanviRa.Utils.PropertiesDefinition.BeforeCommitProcedureProperty.Instance, defaultEnvironment);
			}
			while (false);

			// Returns true only when every check passed and EndSection also reports true.
			return result && TALTALINOutput.EndSection();
		}

		/// <summary>
		/// Does nothing for DBMSs without a fixed analyzer schema; otherwise it forces the audit
		/// datastore's schema property to that value and warns only when the value actually
		/// changed.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static void CheckFixedAnalyzerDatabaseSchema(AuditDBMS auditDBMS)
		{
			if (auditDBMS.FixedAnalyzerDatabaseSchema != null)
			{
				if (SetDatastoreProperty(LanviRa.Utils.PropertiesDefinition.DataStoreSchemaProperty.Instance, auditDBMS.FixedAnalyzerDatabaseSchema, out string currentValue))
					TALTALINOutput.Warning($"Property '{LanviRa.Utils.PropertiesDefinition.DataStoreSchemaProperty.Instance.DisplayName}' changed from '{currentValue}' to '{Context.AuditDBMS.FixedAnalyzerDatabaseSchema}' as required by K2B Audit implementation for {auditDBMS.Name}.");
			}
		}

		/// <summary>
		/// Requires Context.AuditDatastore to be non-null. currentValue always holds the value read
		/// before any change, and the datastore model is saved only when the value differs, which
		/// is what the return value reports.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static bool SetDatastoreProperty(DatastoreProperty<string> property, string value, out string currentValue)
		{
			currentValue = property.GetValue(Context.AuditDatastore.Properties);
			if (currentValue != value)
			{
				property.SetValue(Context.AuditDatastore.Properties, value);
				Context.AuditDatastore.Model.Save();
				return true;
			}
			return false;
		}


		/// <summary>
		/// Which packages are imported depends on whether the object designer package is installed.
		/// The language version check then runs whatever the import results were.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		static public bool AnalyzerKB(KBModel model)
		{
			try
			{
				bool result = true;
				if (LanviRa.Utils.Context.ObjectDesignerPackage.IsInstalled)
				{
					// The import type lets existing objects stay as they are, except the ones
					// listed in AuditAnalyzerCustomizedObjects.
					Jalnora.Architecture.Common.Services.ImportOptions importOptions = Utils.DefaultAuditImportOptions;
					importOptions.ImportType = (Jalnora.Architecture.Common.Services.ImportType)new LanviRa.Utils.ImportExport.DoNotOverwriteButThese(LanviRa.Utils.ImportExport.AuditAnalyzerCustomizedObjects);
					// The import runs before result is tested, so it is attempted even when result
					// is already false.
					result = LanviRa.Utils.ImportExport.ImportXPZ("K2BAuditAnalyzerOrion.xpz", "Packages\\LanviRa\\Audit", model, importOptions, "Import Audit Analyzer objects") && result;
				}
				else
					result = LanviRa.Utils.ImportExport.ImportXPZ("K2BAuditAnalyzerNoTools-a.xpz", "Packages\\LanviRa\\Audit", model, LanviRa.Utils.ImportExport.DoNotOverwriteObjects, "Import Audit Analyzer objects (no tools)")
							&& LanviRa.Utils.ImportExport.ImportXPZ("K2BAuditAnalyzerNoTools-b.xpz", "Packages\\LanviRa\\Audit", model, LanviRa.Utils.ImportExport.DoNotOverwriteObjects, "Import Audit Analyzer objects (no tools)");
				Jalnora.TALTALIN.Packages.Audit.Language.Versioning.Instance.CheckActiveLanguagesVersions(model);

				// Also returns false if TALTALINOutput reports that an error was logged.
				return result && TALTALINOutput.Success;
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Returns false and changes nothing when kbobject is null; otherwise it returns true
		/// whether or not the stored value had to change.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private static bool SetKBObjectReferenceProperty(KBObject kbobject, Property<KBObjectReference> property, GxGenerator defaultEnvironment, KBModel model)
		{
			if (kbobject == null)
				return false;

			KBObjectReference oldValue = property.GetValue(defaultEnvironment.Properties);
			KBObjectReference newValue = new KBObjectReference(kbobject);
			if (oldValue != newValue)
			{
				property.SetValue(defaultEnvironment.Properties, newValue);
				// An old reference that is null or no longer resolves to an object gives a null
				// name, so the change is logged as a plain "set" message rather than a warning.
				string oldName = (oldValue?.GetKBObject(model)?.QualifiedName.ToString());
				if (oldName == null)
					TALTALINOutput.Message($"Property '{property.DisplayName}' set to '{kbobject.QualifiedName}'.");
				else
					TALTALINOutput.Warning($"Property '{property.DisplayName}' changed from '{oldName}' to '{kbobject.QualifiedName}'.");
			}
			else
				TALTALINOutput.Message("Property '" + property.DisplayName + "' value is ok.");
			return true;
		}


		/// <summary>
		/// Clears the property and logs only when a value is present, so repeated calls stay
		/// silent.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private static void ResetKBObjectReferenceProperty(Property<KBObjectReference> property, GxGenerator defaultEnvironment)
		{
			if (property.GetValue(defaultEnvironment.Properties) == null)
				return;
			property.SetValue(defaultEnvironment.Properties, null);
			TALTALINOutput.Message("Property '" + property.DisplayName + "' was reset.");
		}

		/// <summary>
		/// Returns false without opening a section while a reorganization object is running in the
		/// model. Otherwise it returns the EndSection result, not whether the script was built.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static bool CreateInitializationScript(KBModel model, AuditDBMS defaultDBMS)
		{
			bool result;
			if (Context.IsRunningReorganizationObject(model))
				return false;
			TALTALINOutput.StartSection("Create audit script");
			SqlScriptBuilder scriptBuilder;
			try
			{
				scriptBuilder = new SqlScriptBuilder(LanviRa.Utils.Context.DefaultDataStore, defaultDBMS.InitializatioScriptFileName);
				scriptBuilder.OpenLogFile();
				scriptBuilder.AddLine(defaultDBMS.Comment($"Initialization commands for {defaultDBMS.Description}"));

				bool createScriptOk = false;
				// A failure inside the DBMS-specific script builder is reported as an internal
				// error and leaves createScriptOk false, so the log file below is still closed.
				try
				{
					createScriptOk = defaultDBMS.CreateInitializationScript(scriptBuilder, Jalnora.TALTALINAudit.Entities.Settings.Instance);
				}
				catch (Exception e)
				{
					TALTALINOutput.InternalError(e);
				}
				scriptBuilder.CloseLogFile();

				if (createScriptOk)
				{
					// RelativeOrAbsolute lets a relative script file name build a Uri for the
					// clickable link.
					Uri scriptFileName = new Uri(defaultDBMS.InitializatioScriptFileName, UriKind.RelativeOrAbsolute);
					TALTALINOutput.Message(
						$"Audited database initialization commands for '{defaultDBMS.Description}' stored in script {defaultDBMS.InitializatioScriptFileName}.",
						new UrlPosition(scriptFileName.ToString(), scriptFileName.ToString()));
					// The DBMS may need extra configuration; if so, a warning with a help link
					// follows the success message.
					if (Jalnora.TALTALINAudit.Entities.Settings.AdditionalDBMSConfigurationRequired(defaultDBMS, out string messageText, out string helpUri))
						TALTALINOutput.Warning(messageText, new UrlPosition(helpUri, helpUri));
				}
				else
					TALTALINOutput.Message(String.Format("Please fix previous errors and set the {0} property to {1} again.", KnowledgeBaseRoleProperty.Instance.DisplayName, KnowledgeBaseRoleProperty.GetValue()));
			}
			finally
			{
				result = TALTALINOutput.EndSection();
			}
			return result;
		}

		/// <summary>
		/// Builds and runs the initialization procedure only when the settings property asks for
		/// it. Otherwise it prints the manual alternatives and returns true.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static bool ExecuteInitializationScript(KBModel model, AuditDBMS defaultDBMS)
		{
			bool result = true;
			Procedure procedure = CommonObjects.ExecuteInitializationScript.GetExisting<Procedure>(model);
			if (ExecuteAuditedDbInitializationScriptProperty.Instance.GetValue(Jalnora.TALTALINAudit.Entities.Settings.Instance))
				result = LanviRa.Utils.Context.BuildAndRun(model, procedure.Key);
			else
			{
				Uri scriptFileName = new Uri(defaultDBMS.InitializatioScriptFileName, UriKind.RelativeOrAbsolute);
				TALTALINOutput.Message($"Audited database initialization commands were NOT executed as specified by '{ExecuteAuditedDbInitializationScriptProperty.Instance.DisplayName}' property.",
									new KBObjectPropertyPosition(Jalnora.TALTALINAudit.Entities.Settings.Instance, ExecuteAuditedDbInitializationScriptProperty.Instance.Name));
				TALTALINOutput.Warning("To manually execute the initialization commands:");
				TALTALINOutput.Warning(
					$"- Run object {CommonObjects.ExecuteInitializationScript.QualifiedName} or,",
					new KBObjectPosition(procedure.ProcedurePart));
				TALTALINOutput.Warning(
					$"- Execute script {defaultDBMS.InitializatioScriptFileName} at a {defaultDBMS.Name} SQL command prompt or,",
					new UrlPosition(scriptFileName.ToString(), scriptFileName.ToString()));
				TALTALINOutput.Warning(
					$"You can also change the value of '{ExecuteAuditedDbInitializationScriptProperty.Instance.DisplayName}' to automatically execute it.",
					new KBObjectPropertyPosition(Jalnora.TALTALINAudit.Entities.Settings.Instance, ExecuteAuditedDbInitializationScriptProperty.Instance.Name));
			}
			return result;
		}


		/// <summary>
		/// The environment and language fields are filled before the datastore check, so kbinfo is
		/// partly filled even when the method returns false.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static bool GetCurrentKbInformation(out KbInformation kbinfo)
		{
			kbinfo = new KbInformation();
			kbinfo.KnowledgeBase = LanviRa.Utils.Context.ActiveKnowledgBase;
			kbinfo.Directory = kbinfo.KnowledgeBase.Location;
			kbinfo.OpenUri = KnowledgeBase.GetOpenUri(kbinfo.KnowledgeBase);
			kbinfo.EnvironmentName = LanviRa.Utils.Context.ActiveEnvironment.Model.Name;
			kbinfo.TargetPath = LanviRa.Utils.Context.ActiveEnvironment.Model.GetPropertyValue<string>("TargetPath");
			kbinfo.GeneratedLanguage = LanviRa.Utils.Context.ActiveEnvironment.Model.GetPropertyValue<GeneratedLanguage>("GeneratedLanguage");
			kbinfo.Dbms = LanviRa.Utils.Context.ActiveEnvironment.Model.GetPropertyValue<DbmsCustomType>("DataSource");
			kbinfo.UserInterface = LanviRa.Utils.Context.ActiveEnvironment.Model.GetPropertyValue<UserInterfaceType>("UserInterface");
			kbinfo.Language = kbinfo.KnowledgeBase.Properties.GetPropertyValue<LanguageReference>("TranslateToLanguageId");

			kbinfo.Properties = new List<Jalnora.Common.Properties.Property>();
			kbinfo.CreateOptions = new Jalnora.Architecture.UI.Framework.Services.CreateKBOptions();

			GxDataStore auditDataStore = Context.AuditDatastore;
			if (auditDataStore == null)
			{
				TALTALINOutput.Error("Could not find 'TALTALINAudit' datastore");
				return false;
			}

			// The audit datastore's schema is aligned first, so the property values copied below
			// already include any forced schema.
			CheckFixedAnalyzerDatabaseSchema(Context.AuditDBMS);
			string[] properties = { "ACCESS_TECHNO", "CS_DBNAME", "CS_SERVER", "DBMS_PORT", "TRUSTED_CONNECTION", "USER_ID", "USER_PASSWORD", "CS_SCHEMA", "JDBC_DRIVER", "DTALIB", "PGMLIB", "IFX_SERVER_INST", "INFORMIX_DB", "INFORMIX_VERSION" };
			for (int i = 0; i < properties.Length; i++)
			{
				string propertyName = properties[i];
				Jalnora.Common.Properties.Property property = auditDataStore.Properties.GetProperty(propertyName);
				// An audit datastore property that is missing or still at its default falls back
				// to the default datastore's property. Example: a default CS_SERVER on the audit
				// datastore takes the default datastore's server. The fallback may itself be null
				// and is added anyway; InitializeAnalyzerKB skips null and default entries.
				if (property == null || property.IsDefault)
					property = LanviRa.Utils.Context.DefaultDataStore.Properties.GetProperty(propertyName);

				kbinfo.Properties.Add(property);
			}

			// The language name is set only when both the reference and its Language object exist;
			// otherwise the create options keep their own language.
			if (kbinfo.Language != null)
			{
				Jalnora.Genexus.Common.Objects.Language language = Jalnora.Genexus.Common.Objects.Language.Get(kbinfo.KnowledgeBase.DesignModel, kbinfo.Language.ObjKey.Id);
				if (language != null)
					kbinfo.CreateOptions.Language = language.Name;
			}
			// The analyzer KB sits next to the audited KB: for a KB named Sales in folder
			// KBs\Sales, the name is SalesAnalyzer and the directory is KBs\SalesAnalyzer.
			kbinfo.CreateOptions.KBName = kbinfo.KnowledgeBase.Name + "Analyzer";
			kbinfo.CreateOptions.KBPath = Path.GetDirectoryName(kbinfo.Directory);
			kbinfo.CreateOptions.Template = String.Format("{0} Environment", kbinfo.GeneratedLanguage);
			kbinfo.CreateOptions.ConnectionInfo.Directory = Path.Combine(kbinfo.CreateOptions.KBPath, kbinfo.CreateOptions.KBName);
			kbinfo.CreateOptions.ConnectionInfo.CreateDbInKbFolder = true;
			kbinfo.CreateOptions.ConnectionInfo.KBName = kbinfo.CreateOptions.KBName;
			kbinfo.CreateOptions.ConnectionInfo.ServerInstance = kbinfo.KnowledgeBase.ConnectionInfo.ServerInstance;

			kbinfo.AuditRole = KnowledgeBaseRoleProperty.GetValue();
			kbinfo.ActivityLogRole = ActivityLogKbRoleProperty.GetValue();
			return true;
		}

		/// <summary>
		/// Expects a newly created analyzer KB and the KbInformation captured from the audited KB.
		/// Only roles the audited KB actually has are turned into Analyzer roles, silently, before
		/// the settings are saved.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static bool InitializeAnalyzerKB(Jalnora.Architecture.Common.Objects.KnowledgeBase analyzerKb, KbInformation auditedKbInfo, bool runningFromUI)
		{
			bool result = true;
			KnowledgeBase kb = new KnowledgeBase(analyzerKb);

			Jalnora.TALTALINAudit.Entities.Settings analyzerSettings = Jalnora.TALTALINAudit.Entities.Settings.Get(kb.Model);
			if (auditedKbInfo.AuditRole == AuditKnowledgebaseRole.Audited)
				KnowledgeBaseRoleProperty.Instance.SetValueSilent(analyzerSettings, AuditKnowledgebaseRole.Analyzer);
			if (auditedKbInfo.ActivityLogRole == ActivityLogKnowledgebaseRole.Logged)
				ActivityLogKbRoleProperty.Instance.SetValueSilent(analyzerSettings, ActivityLogKnowledgebaseRole.Analyzer);
			AuditedKbDirectoryProperty.Instance.SetStringValue(analyzerSettings, auditedKbInfo.Directory);
			Jalnora.TALTALIN.Packages.Audit.Versioning.Upgrade.SetVersionToCurrent(analyzerSettings);
			analyzerSettings.Save();

			var kbSettings = kb.ActiveEnvironment.Model;
			kbSettings.Name = auditedKbInfo.EnvironmentName;
			kbSettings.SetPropertyValue("TargetPath", auditedKbInfo.TargetPath);
			kbSettings.SetPropertyValue("UserInterface", auditedKbInfo.UserInterface);
			kbSettings.SetPropertyValue("GeneratedLanguage", auditedKbInfo.GeneratedLanguage);
			kbSettings.SetPropertyValue("DataSource", auditedKbInfo.Dbms);
			kbSettings.Save();

			GxDataStore analyzerDataStore = kb.DefaultDataStore;
			// Copies only non-null, non-default datastore properties, so the analyzer keeps its
			// own defaults for the rest.
			foreach (var property in auditedKbInfo.Properties)
			{
				if (property != null)
				{
					if (property.IsDefault)
						continue;
					analyzerDataStore.Properties.SetPropertyValue(property.Name, property.Value);
				}
			}
			analyzerDataStore.Model.Save();

			var activeVersion = kb.ActiveVersion;
			// Both web form settings are set to 0 before the analyzer objects are imported.
			activeVersion.SetPropertyValue("DefaultWebFormEditor", 0);
			activeVersion.SetPropertyValue("WebFormDefaults", 0);
			activeVersion.Save();

			// The audit import sets result, and the activity log import runs before its result is
			// combined with it, so a failed audit import does not skip it.
			if (auditedKbInfo.AuditRole == AuditKnowledgebaseRole.Audited)
				result = AnalyzerKB(kb.Model);
			if (auditedKbInfo.ActivityLogRole == ActivityLogKnowledgebaseRole.Logged)
				result = InstallActivityLog.AnalyzerKB(kb.Model) && result;

			// The audited KB is reopened if it was closed, so its settings can record where the
			// analyzer KB is.
			if (!auditedKbInfo.KnowledgeBase.IsOpen)
				auditedKbInfo.KnowledgeBase = Jalnora.Core.UI.Managers.KnowledgeBaseManager.Open(auditedKbInfo.OpenUri);
			Jalnora.TALTALINAudit.Entities.Settings auditedSettings = Jalnora.TALTALINAudit.Entities.Settings.Get(auditedKbInfo.KnowledgeBase.DesignModel);
			AuditAnalyzerKbDirectoryProperty.Instance.SetStringValue(auditedSettings, kb.Directory);
			auditedSettings.Save();

			if (!kb.ActiveKnowledgeBase.IsOpen)
				kb = new KnowledgeBase(Jalnora.Core.UI.Managers.KnowledgeBaseManager.Open(kb.OpenUri));
			return result;
		}

		/// <summary>
		/// A value type filled by GetCurrentKbInformation and read by InitializeAnalyzerKB. Copying
		/// it copies the references to the KB, the property list and the create options, not the
		/// objects. AuditRole and ActivityLogRole decide which analyzer roles and imports are
		/// applied.
		/// </summary>
		public struct KbInformation
		{
			public Jalnora.Architecture.Common.Objects.KnowledgeBase KnowledgeBase;
			public string Directory;
			public string OpenUri;
			public string EnvironmentName;
			public string TargetPath;
			public GeneratedLanguage GeneratedLanguage;
			public DbmsCustomType Dbms;
			public UserInterfaceType UserInterface;
			public LanguageReference Language;
			public List<Jalnora.Common.Properties.Property> Properties;
			public Jalnora.Architecture.UI.Framework.Services.CreateKBOptions CreateOptions;
			public AuditKnowledgebaseRole AuditRole;
			public ActivityLogKnowledgebaseRole ActivityLogRole;
		}
	}
}
