/*
 * Builds a knowledge base from a deserialized template file and applies the current setup's
 * language and connection directory to it. The new KB's design model is made current while
 * Setup.InitializeAnalyzerKB runs on it. The KB's location is then stored in
 * AuditAnalyzerKbDirectoryProperty.
 */
#pragma warning disable 1591

namespace Jalnora.TALTALIN.Packages.Audit.Tasks
{
	using System.IO;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Services;
	using Jalnora.Architecture.UI.Framework.Services;
	using Jalnora.Common.Helpers.Generics;
	using Jalnora.Common.Helpers.IO;
	using LanviRa.Utils;
	using Microsoft.Build.Framework;

	public class CreateAnalyzerKnowledgeBase : global::LanviRa.Utils.Task
	{
		public string							Template { get; set; }

		public override bool					Execute(KBModel designModel)
		{
			Jalnora.Architecture.Common.Objects.KnowledgeBase	kb;
			Setup.KbInformation	kbInfo;

			TALTALINOutput.StartNestedSection("Create Analyzer Knowledge Base");

			// With no Template set, the default file name is used; either way the name is resolved
			// under PathHelper.TemplatesPath.
			if (Template == null)
				Template = "java.kbtemplate";

			var template = XmlSerializer<KbTemplate>.Deserialize(Path.Combine(PathHelper.TemplatesPath, Template));

			if (Setup.GetCurrentKbInformation(out kbInfo))
			{
				// The template's language and path are replaced by the setup values, so those
				// fields in the template file never decide the result.
				template.Language = kbInfo.Language.ObjName;
				template.Path = kbInfo.CreateOptions.ConnectionInfo.Directory;
				FileUtils.CreateDirectory(kbInfo.CreateOptions.ConnectionInfo.Directory);

				kb = Jalnora.Architecture.Common.Objects.KnowledgeBase.Create(kbInfo.CreateOptions.ConnectionInfo, template);

				if (kb != null)
				{
					Context.ChangeCurrentModel(kb.DesignModel);

					bool initialized = Setup.InitializeAnalyzerKB(kb, kbInfo, false);

					// The caller's model is restored once initialization has returned.
					Context.ChangeCurrentModel(designModel);
					AuditAnalyzerKbDirectoryProperty.SetStringValue(kb.Location);
					TALTALINOutput.EndSection();

					// The directory property is set even when initialization reports false.
					return initialized;
				}
				else
					return false;
			}
			else
				return false;
		}
	}
}

#pragma warning restore 1591
