/*
 * Tracks, per supported language, which version of the tool's language package has been imported
 * into a model, storing it as a string property on that model. The constructor fixes the property
 * name template and the folder holding the .xpz exports. DefineVersionProperties registers one
 * property per supported language with a default of "0.0". CheckLanguageVersion compares the
 * assembly's informational version with the stored one and, when the assembly is newer, imports
 * the language export under a writer lock and then records the new version. DeleteLanguage resets
 * the stored version to 0.0, so the next check imports the language again.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Packages;
using Jalnora.Common.Framework;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace LanviRa.Utils.Language
{
	public class Versioning
	{
		/// <summary>
		/// Matched case-sensitively by Contains, and each name is also substituted into the
		/// property name template.
		/// </summary>
		public static readonly string[] SupportedLanguages = new string[] { "English", "Spanish", "Portuguese" };

		private Type m_type;

		protected readonly string m_exportsPath;

		private readonly string m_propertyNameTemplate;

		private readonly string m_toolName;

		/// <summary>
		/// Static, so it is shared by every instance; while one import runs, any nested check
		/// returns at once instead of importing again.
		/// </summary>
		private static bool m_checkingLanguageVersion;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Versioning(Type type, string exportsPath, string propertyNameTemplate, string toolName)
		{			
			m_toolName = toolName;
			m_type = type;
			m_exportsPath = exportsPath;
			m_propertyNameTemplate = propertyNameTemplate;
		}

		/// <summary>
		/// The versioning of the tool whose assembly defines this type: its language packages are
		/// in the installation's Packages\LanviRa\Languages folder.
		/// </summary>
		public Versioning()
		{
			m_type = GetType();
			m_toolName = m_type.Assembly.GetName().Name;
			m_exportsPath = Path.Combine(Context.InstallDirectory, "Packages", "LanviRa", "Languages");
			// For an assembly named Foo, the English property becomes
			// "Foo.EnglishLanguageVersion".
			m_propertyNameTemplate = m_toolName + ".{0}LanguageVersion";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLanguagePropertyName(string languageName)
		{
			return string.Format(m_propertyNameTemplate, languageName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual string GetLanguageExportFilename(string languageName)
		{
			// For example, an exports path of C:\X with English gives C:\X\English.xpz.
			return m_exportsPath + "\\" + languageName + ".xpz";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DefineVersionProperties(Jalnora.Common.Properties.PropertiesDefinition package)
		{
			using (IEnumerator<string> enumerator = SupportedLanguages.Select((string s) => GetLanguagePropertyName(s)).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					PropDefinition propDefinition = new PropDefinition(enumerator.Current, typeof(string), "Version\\" + m_toolName + "\\Language", "", "0.0");					
					propDefinition.Resolvers.Add(new InvisibleResolver());
					package.Add(propDefinition);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DefineVersionProperties(AbstractPackage package)
		{
			string propertiesDefinitionKey = DefinitionsHelper.GetPropertiesDefinitionKey<Jalnora.Architecture.Common.Objects.KBModel>();
			Jalnora.Common.Properties.PropertiesDefinition propertiesDefinition = new Jalnora.Common.Properties.PropertiesDefinition(propertiesDefinitionKey);
			DefineVersionProperties(propertiesDefinition);
			package.AddPropertiesDefinition(propertiesDefinitionKey,propertiesDefinition);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetLanguageVersion(Jalnora.Architecture.Common.Objects.KBModel model, string languageName, Version languageVersion)
		{
			model.SetPropertyValue(GetLanguagePropertyName(languageName), languageVersion.ToString());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Version GetLanguageVersion(Jalnora.Architecture.Common.Objects.KBModel model, string languageName)
		{
			string propertyValue = model.GetPropertyValue<string>(GetLanguagePropertyName(languageName));
			if (propertyValue != null)
			{
				// Throws if the stored text is not in a form that Version can parse.
				return new Version(propertyValue);
			}
			// An unset property counts as 0.0, so any real current version triggers an import.
			return new Version(0, 0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Version GetCurrentVersion()
		{
			object[] array = m_type.Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), inherit: false);
			if (array == null || !array.Any())
			{
				// 0.1 still exceeds an unset 0.0, so the import runs even without the attribute.
				return new Version(0, 1);
			}
			// The informational version must parse as a Version; "1.2.3-beta", for instance, makes
			// this constructor throw.
			return new Version((array[0] as AssemblyInformationalVersionAttribute).InformationalVersion);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteLanguage(Jalnora.Architecture.Common.Objects.KBModel model, string languageName)
		{
			// Names outside SupportedLanguages are ignored without any change or save.
			if (SupportedLanguages.Contains(languageName))
			{
				SetLanguageVersion(model, languageName, new Version(0, 0));
				model.Save();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CheckLanguageVersion(Jalnora.Architecture.Common.Objects.KBModel model, string languageName)
		{
			if (m_checkingLanguageVersion)
			{
				return;
			}
			Version currentVersion = GetCurrentVersion();
			Version languageVersion = GetLanguageVersion(model, languageName);
			// A quick check without the lock lets the common up-to-date case skip locking.
			if (!(currentVersion > languageVersion))
			{
				return;
			}
			using (ReaderWriterLockFactory.GetWriterLock())
			{
				// Re-read under the lock, because another caller may have finished the import
				// while this one waited.
				languageVersion = GetLanguageVersion(model, languageName);
				if (currentVersion > languageVersion)
				{
					// Reloading picks up versions saved elsewhere; the value is then read a third
					// time.
					model.KB.ReloadModels();
					languageVersion = GetLanguageVersion(model, languageName);
					if (currentVersion > languageVersion)
					{
						m_checkingLanguageVersion = true;
						try
						{							
							// The version is recorded only when the import reports success;
							// otherwise the next check tries again.
							if (ImportExport.ImportLanguageUpdate(model, GetLanguageExportFilename(languageName)))
							{
								SetLanguageVersion(model, languageName, currentVersion);
								model.Save();
							}
						}
						catch (IOException ex)
						{							
							// Only IOException is turned into a warning; other exceptions
							// propagate after the finally block clears the flag.
							TALTALINOutput.Warning("Language " + languageName + " is not supported by " + m_toolName + ". Error text: '" + ex.Message + "'.", null);
						}
						finally
						{
							m_checkingLanguageVersion = false;
						}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void CheckActiveLanguagesVersions(Jalnora.Architecture.Common.Objects.KBModel model)
		{
			// The model's languages are filtered to SupportedLanguages and checked one at a time.
			foreach (string item in Jalnora.Genexus.Common.Objects.Language.GetAll(model).Select((Jalnora.Genexus.Common.Objects.Language l) => l.Name).Where((string name) => SupportedLanguages.Contains(name)))
			{
				CheckLanguageVersion(model, item);
			}
		}
	}
}
