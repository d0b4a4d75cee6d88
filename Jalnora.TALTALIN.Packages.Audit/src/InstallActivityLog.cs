/*
 * Installs or refreshes the activity log objects in a knowledge base, chosen by the role that
 * knowledge base plays. Task unpacks the parameters of the threaded call and passes them to Do. Do
 * runs the import steps for the given role, and each later step runs only while the earlier ones
 * succeed. It then marks the version as current and closes its output section. A set of objects is
 * imported only when the run is forced or when any of its key objects is missing; otherwise a
 * message says the objects are up to date.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.TALTALIN.Packages.Audit.Versioning;
using LanviRa.Utils;
using System.Linq;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public class InstallActivityLog : Threading
	{
		/// <summary>
		/// UpdateActivityLogObjects checks for these key objects, and if any one is missing it
		/// imports both basic packages again.
		/// </summary>
		public static ObjectDefinition[] ActivityLogKeyObjects =
			new ObjectDefinition[]
			{
				Constants.ActivityLog.EntryClassDomain,
				new ObjectDefinition( ActivityLog.EntryTypeDomain, ObjClass.Domain ),
				new ObjectDefinition( ActivityLog.LogLevelDomain, ObjClass.Domain ),
				new ObjectDefinition( ActivityLog.RequestAddressDomain, ObjClass.Domain ),
				new ObjectDefinition( "K2BLog.UserName", ObjClass.Domain ),
				new ObjectDefinition( "K2BLogAnalyzer.LogEntry", ObjClass.Transaction )
			};

		/// <summary>
		/// UpdateActivityLogAnalyzerObjects checks for these key objects before it calls
		/// AnalyzerKB.
		/// </summary>
		public static ObjectDefinition[] ActivityLogAnalyzerKeyObjects =
			new ObjectDefinition[]
			{
				Constants.ActivityLog.EntryClassDomain,
				new ObjectDefinition( "K2BLogAnalyzer.LogEntry", ObjClass.Transaction ),
				new ObjectDefinition( "K2BLogAnalyzer.ActivityLog", ObjClass.WebPanel ),
				new ObjectDefinition( "K2BLogAnalyzer.LogEntryDetail", ObjClass.WebPanel ),
			};

		/// <summary>
		/// The Logged role imports these data views when any of them is missing, and the AllRoles
		/// and Analyzer roles delete them.
		/// </summary>
		public static ObjectDefinition[] DataViewObjects =
			new ObjectDefinition[]
			{
				new ObjectDefinition( "K2BLogDataViews.ActivityLogDataView", ObjClass.DataView )
			};

		public InstallActivityLog() : base( true )
		{
		}

		public override bool Task( params object[] parameters )
		{
			// Expected parameters: model, datastore flag, new role, previous role; a threaded run is never forced.
			KBModel model = (KBModel) parameters[0];
			bool auditDataStoreCreated = (bool) parameters[1];
			// The role cast from parameters[2] selects the branch taken in Do.
			ActivityLogKnowledgebaseRole role = (ActivityLogKnowledgebaseRole)parameters[2];
			ActivityLogKnowledgebaseRole oldRole = (ActivityLogKnowledgebaseRole)parameters[3];

			TALTALINOutput.Clear( TALTALINOutput.DefaultWindow );

			return Do( model, false, auditDataStoreCreated,  role, oldRole, FeedbackDialogText );
		}

		/// <summary>
		/// Passing forced as true skips every presence check, so all packages for the role are
		/// imported. A role value that matches no case leaves success true, so the version is still
		/// set to current.
		/// </summary>
		public static bool Do( KBModel model, bool forced, bool auditDataStoreCreated, ActivityLogKnowledgebaseRole role, ActivityLogKnowledgebaseRole oldRole, string feedbackDialogText )
		{
			bool success = true;
			GxDataStore auditDataStore;

			try
			{
				TALTALINOutput.StartSection(feedbackDialogText, TALTALINOutput.DefaultWindow);

				switch (role)
				{
					case ActivityLogKnowledgebaseRole.AllRoles:

						success = UpdateActivityLogObjects(model, forced);

						if (success)
						{
							success = UpdateActivityLogAnalyzerObjects(model, forced);
						}

						if (success)
						{
							success = SetupActivityLog.AuditedDatabase(model);
						}

						if (success)
						{
							RemoveActivityLogDataViews(model);
						}

						break;

					case ActivityLogKnowledgebaseRole.Logged:

						success = UpdateActivityLogObjects(model, forced);
						// An audit data store is created only when the update succeeded and none
						// exists yet.
						auditDataStore = Context.AuditDatastore;

						if ( success && auditDataStore == null )
						{
							auditDataStore = Context.CreateAuditDatastore();
						}

						if ( forced || ! DataViewObjects.All( od => KBObjectUtils.ObjectExists( model, od.TypeGuid, od.QualifiedName, false ) ) )
						{
							// The && short-circuits, so the data view import is skipped when an
							// earlier step failed.
							success =
								success &&
								ImportExport.ImportXPZ
								(
									"DataViewsToActivityLog.xpz",
									@"Packages\LanviRa\Audit",
									model,
									Utils.DefaultAuditImportOptions,
									"Import Dataviews to Analyzer Knowledge Base"
								);
						}

						success = success && SetupActivityLog.AuditedDatabase(model);

						break;

					case ActivityLogKnowledgebaseRole.Analyzer:

						success = UpdateActivityLogAnalyzerObjects(model, forced);

						if (success)
						{
							RemoveActivityLogDataViews(model);
						}

						break;
				}

				// The version is marked as current only after every step for the role has
				// succeeded.
				if (success)
				{
					success = Upgrade.SetVersionToCurrent();
				}
			}
			finally
			{
				// EndSection runs even after a failure or an exception, so the section is always
				// closed. A false result from EndSection also fails the whole run.
				success = TALTALINOutput.EndSection() && success;
			}

			return success;
		}


		private static bool UpdateActivityLogObjects( KBModel model, bool forced )
		{

			bool success = true;
			ImportOptions importAuditOptions;

			if ( forced || ! ActivityLogKeyObjects.All( od => KBObjectUtils.ObjectExists( model, od.TypeGuid, od.QualifiedName, false ) ) )
			{
				success =
					ImportExport.ImportXPZ
					(
						"K2BActivityLogObjects-a.xpz",
						@"Packages\LanviRa\Audit",
						model,
						Utils.DoNotOverwriteImportOptions,
						"Import K2B Activity Log basic objects (A)"
					);
				// The context SDT is refreshed after part A whether or not that import succeeded,
				// and before part B runs.
				ActivityLog.UpdateContextSDT(model);

				importAuditOptions = Utils.DefaultAuditImportOptions;
				// Part B starts from the default audit options but excludes the objects in
				// NeverOverwriteObjects, so those objects keep their existing versions.
				importAuditOptions.ImportType = new ImportExport.ImportAllButTheseImportType( ImportExport.NeverOverwriteObjects );

				if ( success )
				{
					success =
						ImportExport.ImportXPZ
						(
							"K2BActivityLogObjects-b.xpz",
							@"Packages\LanviRa\Audit",
							model,
							importAuditOptions,
							"Import K2B Activity Log basic objects (B)"
						);
				}
			}

			else
			{
				TALTALINOutput.Message( "K2B Activity Log basic objects are up to date.", null );
			}

			return success;
		}


		private static bool UpdateActivityLogAnalyzerObjects( KBModel model, bool forced )
		{
			bool success = true;

			// When forced, the analyzer objects are imported without checking for the key objects.
			if ( forced )
			{
				success = AnalyzerKB( model );
			}

			else
			{

				if (!ActivityLogAnalyzerKeyObjects.All(od => KBObjectUtils.ObjectExists(model, od.TypeGuid, od.QualifiedName, false)))
				{
					success = AnalyzerKB(model);
				}
				else
				{
					TALTALINOutput.Message("K2B Activity Log Analyzer objects are up to date.", null);
				}
			}


			return success;
		}


		private static void RemoveActivityLogDataViews( KBModel model )
		{
			// All only serves to run the delete for each entry. Its result is discarded, so a
			// delete that returns false does not affect success.
			DataViewObjects.All( od => KBObjectUtils.Delete( model, od.TypeGuid, od.QualifiedName ) );
		}



		public static bool AnalyzerKB( KBModel model )
		{
			bool success = true;

			// The SDT refresh uses the model held by Context, not the model parameter.
			ActivityLog.UpdateContextSDT(LanviRa.Utils.Context.Model);

			// With the object designer package installed, one package is imported. Without it, two
			// "no tools" packages are imported in order, and the second runs only if the first
			// succeeded.
			if (LanviRa.Utils.Context.ObjectDesignerPackage.IsInstalled)
			{
				success = ImportExport.ImportXPZ("K2BActivityLogAnalyzerObjects.xpz", @"Packages\LanviRa\Audit", model, Utils.DoNotOverwriteImportOptions, "Import K2B Activity Log Analyzer objects");
				ActivityLog.UpdateContextSDT(LanviRa.Utils.Context.Model);
			}
			else
			{
				success = ImportExport.ImportXPZ("K2BActivityLogAnalyzerObjectsNoTools-a.xpz", @"Packages\LanviRa\Audit", model, ImportExport.DoNotOverwriteObjects, "Import K2B Activity Log Analyzer objects (no tools) from \"K2BActivityLogAnalyzerObjectsNoTools-a.xpz\"");

				if (success)
				{
					success = ImportExport.ImportXPZ("K2BActivityLogAnalyzerObjectsNoTools-b.xpz", @"Packages\LanviRa\Audit", model, ImportExport.DoNotOverwriteObjects, "Import K2B Activity Log Analyzer objects (no tools) from \"K2BActivityLogAnalyzerObjectsNoTools-b.xpz\"");
				}
			}

			if (success)
			{
				// The result also depends on TALTALINOutput.Success, so errors reported during the
				// imports make it false.
				return TALTALINOutput.Success;
			}

			// False is returned when either import failed, whatever TALTALINOutput.Success
			// reports.
			return false;
		}
	}
}
