using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.ModelParts;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	/// <summary>
	/// The library's context plus what the audit adds: the audit data store and the audit DBMS.
	/// </summary>
	public class Context : LanviRa.Utils.Context
	{
		/// <summary>
		/// The data store the audit log lives in, named after Constants.AuditDataStoreName; null
		/// until one is created.
		/// </summary>
		public static GxDataStore AuditDatastore
		{
			get { return LanviRa.Utils.KnowledgeBase.GetDataStore(Model, Constants.AuditDataStoreName); }
		}

		/// <summary>
		/// The platform the triggers are written for: the audit data store's DBMS, or the default
		/// data store's while there is no audit data store. Null for a DBMS the audit does not
		/// support.
		/// </summary>
		public static AuditDBMS AuditDBMS
		{
			get
			{
				GxDataStore dataStore = AuditDatastore ?? DefaultDataStore;
				return dataStore == null ? null : GetSupportedPlatform(dataStore.Dbms);
			}
		}

		/// <summary>
		/// Adds the audit data store to the model, with the default data store's DBMS and
		/// connection properties, and returns it.
		/// </summary>
		public static GxDataStore CreateAuditDatastore()
		{
			GxDataStore defaultDataStore = DefaultDataStore;
			GxDataStore auditDataStore = new GxDataStore(defaultDataStore.Model, Constants.AuditDataStoreName, defaultDataStore.Dbms);
			foreach (string name in defaultDataStore.Properties.PropertyNames)
				auditDataStore.Properties.SetPropertyValue(name, defaultDataStore.Properties.GetPropertyValue(name));
			defaultDataStore.Model.Parts.Get<DataStoresPart>().DataStores.Add(auditDataStore);
			defaultDataStore.Model.Save();
			return auditDataStore;
		}

		public static AuditDBMS GetDefaultDBMS(KBModel model)
		{
			GxDataStore dataStore = LanviRa.Utils.KnowledgeBase.GetDefaultDataStore(model);
			return dataStore == null ? null : GetSupportedPlatform(dataStore.Dbms);
		}

		public static AuditDBMS GetSupportedPlatform(int dbms)
		{
			return Constants.SupportedPlatforms.FirstOrDefault(platform => (int)platform.DbmsType == dbms);
		}

		/// <summary>
		/// Whether the object being built and run is one the audit itself generates and runs (the
		/// reorganization, or the trigger and metadata creation), so its build must not start
		/// the analysis again.
		/// </summary>
		public static bool IsRunningReorganizationObject(KBModel model)
		{
			return IsRunningReorganizationObject(model, BuildingObjectKey.Instance.GetValue(model));
		}

		public static bool IsRunningReorganizationObject(KBModel model, EntityKey key)
		{
			if (key == null)
				return false;
			ObjectDefinition[] reorganizationObjects = { CommonObjects.ReorganizationProc, CommonObjects.ReorganizeMetadataProc, CommonObjects.CreateAuditTriggersMain };
			return reorganizationObjects.Any(definition => definition.Get(model)?.Key.Equals(key) == true);
		}
	}
}
