/*
 * Builds the knowledge base file objects that hold the audit trigger scripts, and the deployment
 * unit that ships them. TriggerScripts yields script names for audited transactions, and
 * GetOrCreateFileForScript maps each name to a file object whose name is prefixed with the cleaned
 * target name of the active environment. UpdateCreateTriggersDeploymentUnit rebuilds the members
 * of the "CreateAuditTriggers" unit from those objects. DiskToFileObjects copies script contents
 * from the scripts folder on disk into the same objects and sets their extract properties for the
 * active generator.
 */
using System;
using Jalnora.Architecture.Common.Objects;
using System.Collections.Generic;
using static Jalnora.TALTALIN.Packages.Audit.Constants;
using LanviRa.Utils;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Wiki;
using File = System.IO.File;
using Path = System.IO.Path;
using Jalnora.Genexus.Common.CustomTypes;
using System.Runtime.CompilerServices;
using Resources = Jalnora.TALTALIN.Packages.Audit.Resources;

namespace Jalnora.TALTALIN.Packages.Audit.Deploy
{
	public class UpdateFiles
	{
		public struct TriggerScriptDescription
		{
			public string FileName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static QualifiedName TriggerFileObjectName(string fileName, string cleanEnvironmentName)
		{
			// The environment name and the cleaned script name are joined with an underscore, so
			// environment "Env" and a script cleaning to "X" give "Env_X".
			return new QualifiedName(cleanEnvironmentName + "_" + fileName.CleanObjectName());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IEnumerable<AUDIT_PROC_DBMS_OPERATION_VALUES> GetEnabledModes(Transaction trn)
		{
			// Every enum value is checked in declaration order, and only those that TriggerEnabled
			// accepts for this transaction are yielded lazily.
			foreach (AUDIT_PROC_DBMS_OPERATION_VALUES operation in Enum.GetValues(typeof(AUDIT_PROC_DBMS_OPERATION_VALUES)))
			{
				if (CreateAuditTriggers.TriggerEnabled(operation, trn))
					yield return operation;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool UpdateCreateTriggersDeploymentUnit(KBModel model, AuditDBMS platform)
		{
			string deploymentUnitName = "CreateAuditTriggers";
			bool updated = true;
			DeploymentUnitCategory deployCategory = DeploymentUnitCategory.Get(model, deploymentUnitName);

			if (deployCategory == null)
			{
				deployCategory = new DeploymentUnitCategory(model);
				deployCategory.Name = deploymentUnitName;
			}

			string environmentName = LanviRa.Utils.KnowledgeBase.GetActiveEnvironment(model.KB).TargetName.CleanObjectName();

			// Clearing the unit first means it lists only the scripts produced by this run, so
			// entries for scripts that are no longer generated drop out.
			deployCategory.DeploymentUnitDefinition.Members.Clear();
			// The main procedure is added as the first member, ahead of every script file.
			deployCategory.DeploymentUnitDefinition.Members.Add(new DefinitionMember(deployCategory.DeploymentUnitDefinition){ Object = LanviRa.Utils.CommonObjects.CreateAuditTriggersMain.GetExisting<Procedure>(Context.Model)});

			foreach (var scriptData in TriggerScripts(model, platform))
			{
				deployCategory.DeploymentUnitDefinition.Members.Add(new DefinitionMember(deployCategory.DeploymentUnitDefinition) { Object = GetOrCreateFileForScript(environmentName, scriptData) });
			}

			deployCategory.Save();

			return updated;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IEnumerable<TriggerScriptDescription> TriggerScripts(KBModel model, AuditDBMS platform)
		{
			foreach (Transaction trn in ReorganizeAudit.GetAuditedTransactions(model))
			{
				foreach (AUDIT_PROC_DBMS_OPERATION_VALUES operation in GetEnabledModes(trn))
				{
					foreach (TransactionLevel level in trn.Structure.GetLevels())
					{
						Table table = level.AssociatedTable;
						// Each level yields two names, the create script and then the drop script,
						// so a transaction with two levels and three enabled operations gives 12
						// names.
						TriggerScriptDescription values = new TriggerScriptDescription()
						{
							FileName = platform.CreateTriggerFileName(table, operation)
						};
						yield return values;
						values = new TriggerScriptDescription()
						{
							FileName = platform.DropTriggerFileName(table, operation)
						};
						yield return values;
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool DiskToFileObjects(KBModel model, AuditDBMS platform)
		{
			bool updated = true;
			string filesFolder;
			var activeEnvironment = LanviRa.Utils.KnowledgeBase.GetActiveEnvironment(model.KB);
			filesFolder = activeEnvironment.TargetName.CleanObjectName();
			GeneratedLanguage generatedLanguage = activeEnvironment.TargetModel.GetPropertyValue<GeneratedLanguage>("GeneratedLanguage");

			foreach (var scriptData in TriggerScripts(model, platform))
			{
				WikiFileKBObject newFile = GetOrCreateFileForScript(filesFolder, scriptData);

				// This exception handling is used to check if ScriptsFileFullDirectory exists or not.
				bool exceptionSuccess = true;
				// The script is expected on disk under its plain file name, not under the prefixed
				// object name.
				string fileFullPath = Path.Combine(BasicObjects.ScriptsFileFullDirectory, scriptData.FileName);
				try
				{
					// Throwing here sends a missing file through the same handler as a missing
					// directory.
					if (!File.Exists(fileFullPath))
						throw new System.IO.FileNotFoundException(null, fileFullPath);
					// Content is copied only when the disk file is at least as new as the object,
					// so an equal timestamp also copies.
					if (File.GetLastWriteTimeUtc(fileFullPath) >= ((KBObjectPart)newFile.BlobPart).KBObject.Timestamp)
						BlobKBObjectHelper.UpdateFileContent(newFile, fileFullPath);
				}
				catch (System.IO.FileNotFoundException)
				{
					TALTALINOutput.Error($"File {fileFullPath} does not exist. Running '{Resources.CreateAuditTriggers}' again should solve this issue.");
					exceptionSuccess = false;
				}
				catch (System.IO.DirectoryNotFoundException)
				{
					TALTALINOutput.Error($"File {fileFullPath} does not exist. Running '{Resources.CreateAuditTriggers}' again should solve this issue.");
					exceptionSuccess = false;
				}

				//Update input properties for extract calls
				string[] properties = new string[] { "JavaExtract", "NetExtract", "NetCoreExtract" };
				string[] propertyNames = new string[] { "JavaExtractFolder", "NetExtractFolder", "NetCoreExtractFolder" };
				// Each call below sets the named property and resets the other entries in its
				// array, so only the active generator's extract settings stay non-default. An
				// identifier not matched below changes nothing.
				if (exceptionSuccess)
				{
					string value = ".\\AuditScripts";
					string attribute = "True";
					if (generatedLanguage.Definition.Identifier == (int)LanviRa.Utils.Constants.Generators.JavaWeb)
					{
						SetPropertyValue(newFile, "JavaExtract", attribute, properties);
						SetPropertyValue(newFile, "JavaExtractFolder", value, propertyNames);
					}
					else if (generatedLanguage.Definition.Identifier == (int)LanviRa.Utils.Constants.Generators.CSharpWeb)
					{
						SetPropertyValue(newFile, "NetExtract", attribute, properties);
						SetPropertyValue(newFile, "NetExtractFolder", value, propertyNames);
					}
					else if (generatedLanguage.Definition.Identifier == 41)
					{
						SetPropertyValue(newFile, "NetCoreExtract", attribute, properties);
						SetPropertyValue(newFile, "NetCoreExtractFolder", value, propertyNames);
					}
				}
				else
				{
					// A null property name matches no entry, so all six extract properties are
					// reset to default when the file is missing.
					SetPropertyValue(newFile, null, null, properties);
					SetPropertyValue(newFile, null, null, propertyNames);
				}

				//Update file content and save it, if not skip.
				updated &= exceptionSuccess;
				// The object is saved only if the content copy or a property change marked it
				// dirty.
				if (newFile.Dirty)
				{
					TALTALINOutput.Message("File " + newFile.QualifiedNameString + " updated ...");
					newFile.Save();
				}
				else if (exceptionSuccess)
				{
					TALTALINOutput.Message("File " + newFile.QualifiedNameString + " is up to date ...");
				}
			}

			return updated;
		}

		//Retrieve the a triggerfile object (in memory), creating it if it does not exist
		[MethodImpl(MethodImplOptions.NoInlining)]
		static WikiFileKBObject GetOrCreateFileForScript(string environmentName, TriggerScriptDescription scriptData)
		{
			QualifiedName fileName = TriggerFileObjectName(scriptData.FileName, environmentName);
			// Objects are looked up in Context.Model rather than in the model passed to the
			// callers.
			WikiFileKBObject newFile = WikiFileKBObject.Get(Context.Model, fileName);
			if (newFile == null)
			{
				newFile = new WikiFileKBObject(Context.Model);
				newFile.Name = fileName.ObjectName;
				// A module is assigned only when it is not the root module.
				Module module = KBObjectUtils.CreateModules(fileName, Context.Model);
				if (module != Module.GetRoot(Context.Model))
				{
					newFile.Module = module;
				}
			}
			return newFile;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void SetPropertyValue(PropertiesObject obj, string propertyName, string value, string[] propertyNames)
		{
			// For example, with the extract array and "NetExtract", NetExtract is set unless its
			// string value already equals the new value, and JavaExtract and NetCoreExtract are
			// reset unless they are already default.
			for (int i = 0; i < propertyNames.Length; i++)
			{
				string propName = propertyNames[i];
				if (string.Equals(propName, propertyName))
				{
					if (obj.GetPropertyValueString(propName).Equals(value))
						continue;
					// The value is parsed from its string form through the property's own
					// conversion before it is set.
					obj.SetPropertyValue(propName, obj.GetPropertyValueFromString(propName, value));
				}
				else
				{
					if (obj.IsPropertyDefault(propName))
						continue;
					obj.ResetProperty(propName);
				}
			}
		}
	}
}
