/*
 * Wraps a knowledge base's design model and exposes its folder, target paths, generators and data
 * stores, mostly as pairs of instance properties and static helpers that take a model or knowledge
 * base. Both constructors end up storing the design model of the given knowledge base and
 * subscribe to its property changes. When that model becomes read-only, the shared Context
 * switches its current model back to it. The version methods delete and recreate a frozen version
 * and branch, or activate a version and point Context at its design model. The nested DataStore
 * class resolves stores by name against Context.Model.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.ModelParts;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Utils.PropertiesDefinition;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalnoraKnowledgeBase = Jalnora.Architecture.Common.Objects.KnowledgeBase;

namespace LanviRa.Utils
{
	public class KnowledgeBase
	{
		public readonly KBModel Model;
		/// <summary>
		/// Read through Model on every access, so it throws if Model is null.
		/// </summary>
		private JalnoraKnowledgeBase knowledgeBase => Model.KB;

		public KnowledgeBase(KBModel model)
		{
			// The passed model is replaced by its knowledge base's design model, so passing a
			// branch model still wraps the design model.
			Model = model.KB.DesignModel;
			Model.PropertyValueChanged += Model_PropertyValueChanged;
		}

		public KnowledgeBase(JalnoraKnowledgeBase knowledgebase) : this(knowledgebase.DesignModel)
		{
		}

		private void Model_PropertyValueChanged(object sender, PropertyValueChangedArgs e)
		{
			// Only a ReadOnly change whose value is the boolean true reacts; false or non-boolean
			// values are ignored.
			if (e.Name == "ReadOnly" && e.Value is bool readOnly && readOnly)
			{
				Context.ChangeCurrentModel(Model.KB.DesignModel);
			}
		}

		public string Directory => GetDirectory(knowledgeBase);
		public string OpenUri => GetOpenUri(knowledgeBase);
		public static string GetDirectory(JalnoraKnowledgeBase knowledgebase) => knowledgebase.Location;
		public static string GetOutputLogsDirectory(JalnoraKnowledgeBase knowledgebase) => System.IO.Path.Combine(GetDirectory(knowledgebase), "OutputLogs");
		/// <summary>
		/// Searches only the top folder and returns the first .gxw file in file-system order, or
		/// null when there is none.
		/// </summary>
		public static string GetOpenUri(JalnoraKnowledgeBase knowledgebase) => System.IO.Directory.GetFiles(GetDirectory(knowledgebase), "*.gxw").FirstOrDefault();

		public string TargetPath => Model?.Environment.TargetModel.TargetPath;
		public string WebTargetPath
		{
			get
			{
				if (Model == null)
					return null;
				// The null-conditional below covers a null result from the conversion to GxModel.
				GxModel model = Model.Environment.TargetModel.GetAs<GxModel>();
				return model?.WebTargetFullPath;
			}
		}
		public static string GetWebTargetPath(KBModel model)
		{
			if (model == null)
				return null;
			GxModel targetModel = model.Environment.TargetModel.GetAs<GxModel>();
			return targetModel?.WebTargetFullPath;
		}

		public JalnoraKnowledgeBase ActiveKnowledgeBase => GetKnowledgeBase(Model);
		public static JalnoraKnowledgeBase GetKnowledgeBase(KBModel model) => model?.KB;

		public GeneratorsPart EnvironmentsPart => Model?.Environment?.TargetModel?.Parts?.Get<GeneratorsPart>();
		public DataStoresPart DataStoresPart => Model?.Environment?.TargetModel?.Parts?.Get<DataStoresPart>();
		public static DataStoresPart GetDataStores(KBModel model) => model?.Environment?.TargetModel?.Parts?.Get<DataStoresPart>();
		public static GxDataStore GetDefaultDataStore(KBModel model)
		{
			DataStoresPart dataStores = GetDataStores(model);
			if (dataStores == null)
				return null;
			// A null DataStores collection gives null, but an empty one makes First throw.
			return dataStores.DataStores?.First();
		}
		public static GxDataStore GetDataStore(KBModel model, string name)
		{
			DataStoresPart dataStores = GetDataStores(model);
			if (dataStores == null)
				return null;
			return dataStores.GetDataStore(name);
		}
		/// <summary>
		/// Lazy iterator: a missing generators part yields an empty sequence instead of null.
		/// </summary>
		public IEnumerable<GxGenerator> Environments
		{
			get
			{
				GeneratorsPart eparts = EnvironmentsPart;
				if (eparts == null)
					yield break;
				foreach (GxGenerator e in eparts.Generators)
					yield return e;
			}
		}

		/// <summary>
		/// Unlike GetDefaultDatastore, this throws when there are no stores, including when the
		/// part is missing and the sequence is empty.
		/// </summary>
		public GxDataStore DefaultDataStore => DataStores.First();
		public IEnumerable<GxDataStore> DataStores
		{
			get
			{
				var part = DataStoresPart;
				if (part == null)
					yield break;

				foreach (GxDataStore datastore in part.DataStores)
					yield return datastore;
			}
		}

		public static LanguageReference GetLanguage(KBModel model)
		{
			return KBLanguageProperty.Instance.GetValue(model.KB.Properties);
		}

		public KBModel ActiveVersion => Version(Model);
		public KBVersion ActiveKbVersion => GetActiveVersion(ActiveKnowledgeBase);
		/// <summary>
		/// The first generator is treated as the active environment.
		/// </summary>
		public GxGenerator ActiveEnvironment => EnvironmentsPart?.Generators?.FirstOrDefault();
		public static KBModel Version(KBModel model) => GetKnowledgeBase(model)?.DesignModel;
		public static KBVersion GetActiveVersion(JalnoraKnowledgeBase knowledgebase) => KBVersion.GetActive(knowledgebase);
		public static KBEnvironment GetActiveEnvironment(JalnoraKnowledgeBase knowledgebase) => GetActiveVersion(knowledgebase)?.Environment;
		public static GxDataStore GetDefaultDatastore(JalnoraKnowledgeBase knowledgebase)
		{
			// Goes through the knowledge base's active version, so the result may differ from
			// GetDefaultDataStore for a non-active model.
			return GetActiveEnvironment(knowledgebase)?.TargetModel?.Parts?.Get<DataStoresPart>()?.DataStores?.FirstOrDefault();
		}
		/// <summary>
		/// Example for "B": if branch B exists, it is deleted first and then its parent, whose name
		/// is reused. Otherwise "Freeze_B" is looked up in Context.ActiveKnowledgBase and deleted
		/// if found. A new freeze and branch B are then created.
		/// </summary>
		public static KBVersion CreateOrReplaceBranch(KBModel model, string branchName)
		{
			KBVersion frozenVersion = null;
			string freezeName = "Freeze_" + branchName;
			KBVersion branchVersion = KBVersion.Get(model.KB, branchName);
			if (branchVersion != null)
			{
				frozenVersion = branchVersion.Parent;
				freezeName = frozenVersion.Name;
				TALTALINOutput.Message("Removing branch \"" + branchName + "\".");
				branchVersion.Delete();
			}
			if (frozenVersion == null)
			{
				frozenVersion = KBVersion.Get(Context.ActiveKnowledgBase, freezeName);
			}
			if (frozenVersion != null)
			{
				TALTALINOutput.Message("Removing frozen version \"" + freezeName + "\".");
				frozenVersion.Delete();
			}

			TALTALINOutput.Message("Creating frozen version \"" + freezeName + "\".");
			// The freeze is taken from Context.ActiveKbVersion, not from the model argument.
			frozenVersion = KBVersionHelper.FreezeModel(freezeName, "Freeze automatico", Context.ActiveKbVersion);
			TALTALINOutput.Message("Creating branch \"" + branchName + "\".");
			// The new branch is built from the freshly frozen version.
			branchVersion = KBVersionHelper.BranchModel(branchName, "Branch automatico", frozenVersion, true);
			return branchVersion;
		}
		public static KBModel SetVersionCurrent(KBModel model, string branchName)
		{
			// A missing version is reported through TALTALINOutput and gives null without changing
			// the context.
			KBVersion modelVersion = KBVersion.Get(model.KB, branchName);
			if (modelVersion == null)
			{
				TALTALINOutput.Error("Version \"" + branchName + "\" does not exist.");
				return null;
			}
			return SetVersionCurrent(modelVersion);
		}
		public static KBModel SetVersionCurrent(KBVersion branchVersion)
		{
			// Activation comes before the context change, and the returned value is whatever
			// Context.Model holds after that change.
			KBVersionHelper.SetAsActive(branchVersion);
			Context.ChangeCurrentModel(branchVersion.Environment.DesignModel);
			return Context.Model;
		}
		public class DataStore
		{
			/// <summary>
			/// Stored on construction; lookups below go through Context.Model instead.
			/// </summary>
			private readonly Context parentEnvironment;
			private readonly string datastoreName;
			private GxDataStore m_GxDataStore;

			public DataStore(string datastoreName, Context environment)
			{
				parentEnvironment = environment;
				this.datastoreName = datastoreName;
			}

			public GxDataStore GxDataStore
			{
				get
				{
					// The lookup result is cached once it is non-null; a null result is retried on
					// every access.
					if (m_GxDataStore == null)
					{
						m_GxDataStore = Get(datastoreName);
					}
					return m_GxDataStore;
				}
			}
			public T GetPropertyValue<T>(Property<T> property)
			{
				return property.GetValue(GxDataStore.Properties);
			}
			/// <summary>
			/// Resolves the store again on each call and throws if the name is not found, since
			/// Properties is read from the result.
			/// </summary>
			public static T GetPropertyValue<T>(string datastoreName, Property<T> property)
			{
				return property.GetValue(Get(datastoreName).Properties);
			}
			/// <summary>
			/// Both resolve against Context.Model as it is when they are called.
			/// </summary>
			public static GxDataStore Default => GetDefaultDataStore(Context.Model);
			public static GxDataStore Get(string name) => GetDataStore(Context.Model, name);
		}
	}
}
