using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Packages;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.IO;
using Jalnora.TALTALIN.Packages.Audit.Versioning;
using LanviRa.Utils;
using Settings = Jalnora.TALTALINAudit.Entities.Settings;

namespace Jalnora.TALTALIN.Packages.Audit.UI
{
	/// <summary>
	/// The audit's UI package, as the host loads it: its commands, its model explorer node, and the
	/// migration prompt when a knowledge base opens.
	/// </summary>
	[Guid(LanviRa.Utils.Constants.AuditUIPackageGuidString)]
	public class Package : AbstractPackage
	{
		/// <summary>
		/// Set before CommandKeys builds its keys from it.
		/// </summary>
		public static readonly Guid guid = LanviRa.Utils.Constants.AuditUIPackageGUID;

		public override string Name
		{
			get { return "Audit UI"; }
		}

		public override void Initialize(IGxServiceProvider services)
		{
			base.Initialize(services);
			AddCommand(CommandKeys.CreateAuditTriggers, CreateAuditTriggers, IsOpen);
			AddCommand(CommandKeys.OBDAVEL_ImpactAnalysis, ImpactAnalysisToModule, IsOpen);
			AddCommand(CommandKeys.ImpactAuditTriggers, ImpactAuditTriggers, IsOpen);
			// Offered where the activity log is: a DBMS without it hides the activity-log role too.
			AddCommand(CommandKeys.InitializeActivityLogDB, InitializeActivityLogDB, () => IsOpen() && Context.GetDefaultDBMS(LanviRa.Utils.Context.Model)?.SupportsActivityLog == true);
			AddCommand(CommandKeys.UpgradeTALTALINAudit, UpgradeAudit, () => IsOpen() && Settings.Instance.NeedsUpgrade);
			AddCommand(CommandKeys.AuditAnalyzerKB, CreateAnalyzerKB, IsOpen);
			AddCommand(CommandKeys.ExploreScriptDirectory, ExploreScriptDirectory, IsOpen);
			UIServices.ModelExplorer.AddNode(new LanviRaAuditNode());
			LanviRa.Utils.Context.Opened += OnModelOpened;
		}

		private static void AddCommand(CommandKey key, Func<bool> execute, Func<bool> isEnabled)
		{
			UIServices.CommandDispatcher.Register(key, execute, isEnabled);
		}

		private static bool IsOpen()
		{
			return LanviRa.Utils.Context.IsOpen;
		}

		private static void OnModelOpened(KBModel model)
		{
			if (!LanviRa.Utils.Context.IsRunningMsBuild)
				Migration.Migrate();
		}

		private static bool CreateAuditTriggers()
		{
			return new ReorganizeAudit().Enqueue(LanviRa.Utils.Context.Model);
		}

		/// <summary>
		/// Asks for the module the reorganization code goes to, creates it, and analyzes the
		/// environment's target model against the design model into it.
		/// </summary>
		private static bool ImpactAnalysisToModule()
		{
			KBModel model = LanviRa.Utils.Context.Model;
			KBModel prodModel = model.Environment.TargetModel;
			ImpactAnalysis.GetAnalyzedModelsNames(model, prodModel, out string designModelName, out string prodModelName);
			using (ImpactAnalysisForm form = new ImpactAnalysisForm())
			{
				form.Description = "Changes in audit definitions from '" + prodModelName + "' to '" + designModelName + "'.";
				if (form.ShowDialog() != DialogResult.OK)
					return false;
				Module module = KBObjectUtils.CreateModules(form.ModuleName, model);
				return new ImpactAnalysis(model).ExecuteBg(model, prodModel, module);
			}
		}

		private static bool ImpactAuditTriggers()
		{
			KBModel model = LanviRa.Utils.Context.Model;
			return new ImpactAnalysis(model).ExecuteBg(model, model.Environment.TargetModel, CommonObjects.ReorganizationProc, CommonObjects.ReorganizeMetadataProc);
		}

		private static bool InitializeActivityLogDB()
		{
			return SetupActivityLog.AnalyzerDatabase(LanviRa.Utils.Context.Model, true);
		}

		private static bool UpgradeAudit()
		{
			return new Versioning.Upgrade().Enqueue();
		}

		/// <summary>
		/// Creates the analyzer knowledge base beside the current one, from the default template, as
		/// the CreateAnalyzerKnowledgeBase task does.
		/// </summary>
		private static bool CreateAnalyzerKB()
		{
			if (!Setup.GetCurrentKbInformation(out Setup.KbInformation kbInfo))
				return false;
			KbTemplate template = XmlSerializer<KbTemplate>.Deserialize(Path.Combine(PathHelper.TemplatesPath, "java.kbtemplate"));
			template.Language = kbInfo.Language?.ObjName;
			template.Path = kbInfo.CreateOptions.ConnectionInfo.Directory;
			FileUtils.CreateDirectory(kbInfo.CreateOptions.ConnectionInfo.Directory);
			Jalnora.Architecture.Common.Objects.KnowledgeBase kb = Jalnora.Architecture.Common.Objects.KnowledgeBase.Create(kbInfo.CreateOptions.ConnectionInfo, template);
			if (kb == null)
				return false;
			KBModel designModel = LanviRa.Utils.Context.Model;
			LanviRa.Utils.Context.ChangeCurrentModel(kb.DesignModel);
			bool initialized = Setup.InitializeAnalyzerKB(kb, kbInfo, true);
			LanviRa.Utils.Context.ChangeCurrentModel(designModel);
			AuditAnalyzerKbDirectoryProperty.SetStringValue(kb.Location);
			return initialized;
		}

		private static bool ExploreScriptDirectory()
		{
			UIServices.Environment.OpenFolder(BasicObjects.ScriptsFileFullDirectory);
			return true;
		}
	}
}
