/*
 * Supplies one shared Versioning instance whose language export file names change depending on
 * whether the object designer package is installed.
 */
using System;

namespace Jalnora.TALTALIN.Packages.Audit.Language
{
	public class Versioning : LanviRa.Utils.Language.Versioning
	{
		public static readonly Versioning Instance;

		protected override String GetLanguageExportFilename(String languageName)
		{
			// For example, languageName "de" without the designer package gives
			// m_exportsPath\deNoTools.xpz, and with it gives m_exportsPath\de.xpz.
			return String.Concat(new String[] { m_exportsPath, "\\", languageName, NoTools, ".xpz" });
		}

		static Versioning()
		{
			Instance = new Versioning();
		}

		// #####################################################
		private static string NoTools = LanviRa.Utils.Context.ObjectDesignerPackage.IsInstalled ? String.Empty : "NoTools";
	}
}
