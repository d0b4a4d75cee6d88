/*
 * Holds process-wide state for the currently open knowledge base model and exposes it through
 * static properties that forward to a KnowledgeBase wrapper and a Translate helper. A model switch
 * goes through ChangeCurrentModel or ForceChangeCurrentModel. These reflectively invoke the
 * private CurrentModelChanged of each loaded copy of this class, from the LanviRa.Utils and
 * LanviRa.Utils.Audit assemblies, so each copy rebuilds its own wrapper and raises its Closed and
 * Opened events. Most forwarding properties read knowledgebase or m_translate without a null
 * check, so a model must have been set first. The class also builds objects, finds installed
 * packages lazily and calls other package assemblies by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Packages;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.ModelParts;
using Jalnora.Genexus.Common.Services;
using Jalnora.Common.Helpers.IO;

namespace LanviRa.Utils
{
    public class Context
    {
        /// <summary>
        /// Wrapper for the current model. It is set only by CurrentModelChanged with a non-null
        /// model and cleared by KBClosed; members that read it without a null check need it set.
        /// </summary>
        private static KnowledgeBase knowledgebase = null;
        /// <summary>
        /// Created together with knowledgebase. Neither KBClosed nor a change to a null model
        /// clears it, so it keeps the last model's translator.
        /// </summary>
        private static Translate m_translate;
        public static bool IsRunningMsBuild = false;
        public static bool IsOpen { get { return Model != null && Model.KB.IsOpen; } }
        /// <summary>
        /// A missing model counts as read-only, as does a closed KB, so this is the inverse of
        /// IsOpen widened by the model's own read-only flag.
        /// </summary>
        public static bool IsReadOnly { get { return (Model == null) || Model.IsReadOnly || (!Model.KB.IsOpen); } }
        public static KBModel Model { get { return knowledgebase?.Model; } }
        public static bool GetIsServerKnowledgeBase(KBModel model)
        {
            return KBPropertiesHelper.IsHostedKB(model.KB);
        }
        public static bool IsLinkedKnowledgeBase { get { return KBPropertiesHelper.IsLinkedKB(knowledgebase.ActiveKnowledgeBase); } }
        public static bool IsRunningGeneXusServer { get { return Jalnora.Core.Connector.EnvironmentType == EnvironmentType.GeneXusServer; } }

        public static bool IsRunningWithUI { get { return IsRunningInGeneXus; } }

        /// <summary>
        /// The comparison ignores case, so any casing of the host executable's domain name matches.
        /// </summary>
        public static bool IsRunningInGeneXus { get { return string.Compare(AppDomain.CurrentDomain.FriendlyName, "genexus.exe", true) == 0; } }

        public delegate void EnvironmentChangedEvent(KBModel Model);
        public static event EnvironmentChangedEvent Opened;

        public static event EnvironmentChangedEvent Closed;

        /// <summary>
        /// Records objectKey in the per-model cache so other code can see which object is being
        /// built. When the UI build service exists, the build is started and awaited, the cache is
        /// reset and true is returned whatever the build outcome. Otherwise a build command runs
        /// over a working set on the target model and its Do() result is returned; that path does
        /// not reset the cache.
        /// </summary>
        public static bool BuildAndRun(KBModel model, EntityKey objectKey)
        {
            BuildingObjectKey.Instance.SetValue(model, objectKey);
            if (GenexusUIServices.IsBuildAvailable)
            {
                GenexusUIServices.Build.Run(objectKey);
                // Blocks the calling thread, polling once per second until the build service
                // reports it has stopped.
                while (GenexusUIServices.Build.IsBuilding)
                {
                    System.Threading.Thread.Sleep(1000);
                }
                BuildingObjectKey.Instance.Reset(model);
                return true;
            }
            else
            {
                DevelopmentWorkingSet reopenderWS = new DevelopmentWorkingSet(model.Environment.TargetModel);
                // Combines forced source generation with the Rule option for the command-based
                // build.
                BuildOptions options = BuildOptions.CreateSourcesAndForce | BuildOptions.Rule;
                BuildArgs buildArgs = new BuildArgs(reopenderWS, options, new[] { objectKey });
                BuildingObjectKey.Instance.SetValue(model, objectKey);
                var cmd = BuildCommandFactory.Factory.Create(buildArgs);
                return cmd.Do();
            }
        }

        public static string TargetPath { get { return knowledgebase.TargetPath; } }
        public static string WebTargetPath { get { return GetWebTargetPath(Model); } }

        /// <summary>
        /// Returns null for a null model or when the target model cannot be obtained as a GxModel.
        /// </summary>
        public static string GetWebTargetPath(KBModel model)
        {
            if (model == null) return null;
            GxModel gxModel = model.Environment.TargetModel.GetAs<GxModel>();
            if (gxModel == null) return null;
            return gxModel.WebTargetFullPath;
        }

        /// <summary>
        /// Per-model cache entry stored under CacheKey. Create returns null, so a model with no
        /// recorded value yields no building key.
        /// </summary>
        protected class BuildingObjectKey : CacheByModel<EntityKey>
        {
            public static readonly BuildingObjectKey Instance = new BuildingObjectKey();
            public override string CacheKey
            {
                get { return "LanviRaBuildingObjectKey"; }
            }

            public override EntityKey Create(KBModel model)
            {
                return null;
            }
        }

        /// <summary>
        /// Finds this class by name in the loaded LanviRa.Utils and LanviRa.Utils.Audit
        /// assemblies and caches their private static CurrentModelChanged(KBModel), so one model
        /// change reaches every loaded copy of the class. If an assembly or the method is not
        /// found, the handle stays null and that side is skipped.
        /// </summary>
        static Context()
        {
            string contextTypeName = "LanviRa.Utils.Context";
            try
            {
                // Matches on the assembly's simple name, and only the first loaded match is used.
                Assembly generalAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.GetName().Name == "LanviRa.Utils");
                if (generalAssembly != null)
                {
                    m_ToolsCommonClass = generalAssembly.GetType(contextTypeName);
                    // The lookup needs an exact match: static, non-public, with a single KBModel
                    // parameter, as CurrentModelChanged is declared.
                    if (m_ToolsCommonClass != null)
                        m_ToolsCurrentModelChanged = m_ToolsCommonClass.GetMethod("CurrentModelChanged", BindingFlags.Static | BindingFlags.NonPublic, null, new Type[] { typeof(KBModel) }, null); ;
                }
            }
            catch (Exception) { }

            // AuditGxPackage is already set here, because static field initializers run before the
            // static constructor body even though it is declared later. The audit lookup happens
            // only when the package manager reports the audit package.
            if (AuditGxPackage != null)
            {
                try
                {
                    Assembly auditAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.GetName().Name == "LanviRa.Utils.Audit");
                    if (auditAssembly != null)
                    {
                        m_AuditClass = auditAssembly.GetType(contextTypeName);
                        if (m_AuditClass != null)
                            m_AuditCurrentModelChanged = m_AuditClass.GetMethod("CurrentModelChanged", BindingFlags.Static | BindingFlags.NonPublic, null, new Type[] { typeof(KBModel) }, null);
                    }
                }
                catch (Exception) { }
            }
        }

        public static readonly string InstallDirectory = PathHelper.StartupPath;
        /// <summary>
        /// Type and method handle found by the static constructor for the LanviRa.Utils copy; a
        /// null handle makes ChangeToolsCurrentModel do nothing.
        /// </summary>
        private static Type m_ToolsCommonClass;
        static MethodInfo m_ToolsCurrentModelChanged;

        /// <summary>
        /// Same pair for the LanviRa.Utils.Audit copy, left null when the audit package or assembly
        /// is absent.
        /// </summary>
        private static Type m_AuditClass;
        static MethodInfo m_AuditCurrentModelChanged;

        /// <summary>
        /// Also tested by the static constructor to decide whether the audit assembly is searched
        /// at all.
        /// </summary>
        public static readonly Jalnora.Architecture.Common.Packages.IGxPackage AuditGxPackage = PackageManager.Manager.GetPackage(Constants.AuditPackageGUID);

        /// <summary>
        /// With no open model, any request is forwarded, including null. With an open model, it
        /// compares the new model's KB design model with Model and forwards only on a difference.
        /// For example, passing another model of the same KB whose design model is the current
        /// Model does nothing.
        /// </summary>
        public static void ChangeCurrentModel(KBModel model)
        {
            if (Model == null || Model.KB == null || !Model.KB.IsOpen)
            {
                ForceChangeCurrentModel(model);
                return;
            }
            // A null model maps to null, which differs from an open Model, so passing null still
            // forwards and closes the current model.
            KBModel org = model != null ? model.KB.DesignModel : null;
            if (org != Model)
            {
                ForceChangeCurrentModel(model);
            }
        }
        /// <summary>
        /// Notifies the LanviRa.Utils copy first and then the audit copy, with no comparison
        /// against the current model.
        /// </summary>
        public static void ForceChangeCurrentModel(KBModel model)
        {
            ChangeToolsCurrentModel(model);
            ChangeAuditCurrentModel(model);
        }
        static void ChangeToolsCurrentModel(Object model)
        {
            if (m_ToolsCurrentModelChanged == null)
                return;
            // The target is ignored for a static method. An exception thrown inside
            // CurrentModelChanged reaches the caller wrapped in TargetInvocationException.
            m_ToolsCurrentModelChanged.Invoke(m_ToolsCommonClass, new object[] { model });
        }
        static void ChangeAuditCurrentModel(Object model)
        {
            if (m_AuditCurrentModelChanged == null)
                return;
            m_AuditCurrentModelChanged.Invoke(m_AuditClass, new object[] { model });
        }
        /// <summary>
        /// Raises Closed for the previous model if there is one. A null model stops there, leaving
        /// knowledgebase and m_translate unchanged. Otherwise the wrapper is replaced first,
        /// because the translator is built from Context.Model, and Opened is raised last so
        /// handlers see the new state.
        /// </summary>
        private static void CurrentModelChanged(KBModel model)
        {
            if (Model != null)
            {
                if (Context.Closed != null) Context.Closed(Model);
            }
            if (model == null) return;

            knowledgebase = new KnowledgeBase(model);
            m_translate = new Translate(Context.Model);
            if (Context.Opened != null) Context.Opened(Model);
        }

        public static Jalnora.Architecture.Common.Objects.KnowledgeBase ActiveKnowledgBase { get { return knowledgebase.ActiveKnowledgeBase; } }
        public static Jalnora.Architecture.Common.Objects.KBModel ActiveVersion
        {
            get
            {
                return knowledgebase.ActiveVersion;
            }
        }
        public static Jalnora.Architecture.Common.Objects.KBVersion ActiveKbVersion
        {
            get
            {
                return knowledgebase.ActiveKbVersion;
            }
        }
        /// <summary>
        /// Raises Closed with the current Model, which may be null, and then clears the wrapper, so
        /// IsOpen becomes false and IsReadOnly true.
        /// </summary>
        public static void KBClosed()
        {
            if (Context.Closed != null) Context.Closed(Model);
            knowledgebase = null;
        }


        public delegate void KBObjectEvent(KBObjectEventArgs args);
        public static event KBObjectEvent OnAfterSaveKBObject;
        /// <summary>
        /// Copies the delegate to a local so the null check and the invocation use the same
        /// subscriber list.
        /// </summary>
        public static void TriggerKBObjectSaved(KBObjectEventArgs args)
        {
            KBObjectEvent tEvent = Context.OnAfterSaveKBObject;
            if (tEvent == null) return;
            tEvent(args);
        }

        /// <summary>
        /// Loads LanviRa.KBUtilities.dll from the packages folder and calls
        /// UXHelper.IsUsingOrionInteraction by reflection. Any failure, such as a missing file or
        /// method or a non-bool result, is logged and yields false, as does a missing type.
        /// </summary>
        public static bool IsUsingOrionInteraction(KBModel model)
        {
            const string sPackageDLLName = "LanviRa.KBUtilities.dll";
            string appPath = Path.Combine(PathHelper.PackagesPath, sPackageDLLName);
            try
            {
                Assembly assemblyGeneral = Assembly.LoadFrom(appPath);
                if (assemblyGeneral != null)
                {
                    Type tbGeneral = assemblyGeneral.GetType("LanviRa.KBUtilities.UXHelper");
                    if (tbGeneral != null)
                    {
                        return (bool)tbGeneral.GetMethod("IsUsingOrionInteraction").Invoke(null, new object[] { model });
                    }
                }
            }
            catch (Exception excep)
            {
                TALTALINOutput.ExceptionToEventViewer(excep, model);
            }
            return false;
        }


        /// <summary>
        /// Returns the first data store of the part, or null when the part, its list or the list's
        /// entries are missing.
        /// </summary>
        public static GxDataStore DefaultDataStore
        {
            get
            {
                DataStoresPart part = DataStoresPart;
                if (part == null) return null;
                var dataStores = part.DataStores;
                if (dataStores == null) return null;
                return dataStores.FirstOrDefault();
            }
        }

        public static IEnumerable<GxDataStore> DataStores { get { return knowledgebase.DataStores; } }

        public static DataStoresPart DataStoresPart { get { return knowledgebase.DataStoresPart; } }

        public static GxGenerator ActiveEnvironment { get { return knowledgebase.ActiveEnvironment; } }
        public static IEnumerable<GxGenerator> Environments { get { return knowledgebase.Environments; } }
        /// <summary>
        /// Unlike the public forwarders, this uses a null-conditional read and yields null when no
        /// model is set.
        /// </summary>
        private static GeneratorsPart EnvironmentsPart { get { return knowledgebase?.EnvironmentsPart; } }

        /// <summary>
        /// Keeps a generator name and a Context instance, but its static Default reads the outer
        /// class's DataStoresPart and uses neither field.
        /// </summary>
        public class Generator
        {
            readonly Context parentEnvironment;
            private readonly string generatorName;

            public Generator(string generatorName, Context environment)
            {
                this.generatorName = generatorName;
                this.parentEnvironment = environment;
            }

            public static GxDataStore Default
            {
                get
                {
                    DataStoresPart part = DataStoresPart;
                    if (part == null) return null;
                    // First() throws InvalidOperationException on an empty list, whereas
                    // DefaultDataStore returns null in that case.
                    return part.DataStores.First();
                }
            }
        }

        /// <summary>
        /// Created on first read and then reused for the life of the process.
        /// </summary>
        public static TALTALINPackage ObjectDesignerPackage
        {
            get
            {
                if (m_ObjectDesignerPackage == null)
                {
                    m_ObjectDesignerPackage = new TALTALINPackage(Constants.ObjectDesignerPackageGuid);
                }
                return m_ObjectDesignerPackage;
            }
        }

        static TALTALINPackage m_ObjectDesignerPackage;

        public static TALTALINPackage AuditPackage
        {
            get
            {
                if (m_AuditPackage == null)
                {
                    m_AuditPackage = new TALTALINPackage(Constants.AuditPackageGUID);
                }
                return m_AuditPackage;
            }
        }

        static TALTALINPackage m_AuditPackage;

        /// <summary>
        /// Wraps a package id and resolves the installed package at most once. The result is cached
        /// even when it is null, so a missing package is not looked up again.
        /// </summary>
        public class TALTALINPackage
        {
            /// <summary>
            /// Constructs a new package object.<br/>
            /// </summary>
            public TALTALINPackage(Guid packageid)
            {
                PackageId = packageid;
            }

            /// <summary>
            /// Gets the package unique identifier.
            /// </summary>
            /// <value>
            /// The package unique identifier.
            /// </value>
            Guid PackageId;

            Jalnora.Architecture.Common.Packages.IGxPackage m_GxPackage;
            /// <summary>
            /// Gets the installed package.
            /// </summary>
            /// <value>
            /// The installed package, or null when it is not installed.
            /// </value>
            Jalnora.Architecture.Common.Packages.IGxPackage GxPackage
            {
                get
                {
                    // The flag is set before the lookup, so if GetPackage throws, later reads
                    // return null without retrying.
                    if (m_GxPackageLoaded == false)
                    {
                        m_GxPackageLoaded = true;
                        m_GxPackage = Jalnora.Layers.Framework.GeneralPackageManager.Manager.GetPackage(PackageId);
                    }
                    return m_GxPackage;
                }
            }

            bool m_GxPackageLoaded;

            public bool IsInstalled { get { return GxPackage != null; } }

            /// <summary>
            /// Only usable when IsInstalled is true, because it dereferences GxPackage.
            /// </summary>
            public System.Reflection.Assembly Assembly { get { return GxPackage.GetType().Assembly; } }

            /// <summary>
            /// Computed once: it becomes an empty string first and is replaced by the assembly's
            /// file version attribute when the package is present. A missing package or attribute
            /// therefore leaves it empty for good.
            /// </summary>
            public string Version
            {
                get
                {
                    if (m_Version == null)
                    {
                        m_Version = string.Empty;
                        if (GxPackage != null)
                        {
                            var att = Jalnora.Common.Helpers.Generics.TypeInformation.GetAttribute<AssemblyFileVersionAttribute>(this.Assembly);
                            if (att != null)
                                m_Version = att.Version;
                        }
                    }
                    return m_Version;
                }
            }
            string m_Version;
        }

        /// <summary>
        /// Runs lazily, so nothing is looked up until the sequence is enumerated. It yields each
        /// string returned by the audit assembly's ExternalHelpers.TALTALINAuditEntityTabExports,
        /// and yields nothing when the package, the type or the method is absent.
        /// </summary>
        public static IEnumerable<string> TALTALINAuditEntityTabExports()
        {
            if (AuditPackage.IsInstalled)
            {
                Type extHelpersClass = AuditPackage.Assembly.GetType("Jalnora.TALTALIN.Packages.Audit.ExternalHelpers");
                if (extHelpersClass != null)
                {
                    MethodInfo m = extHelpersClass.GetMethod("TALTALINAuditEntityTabExports");
                    if (m != null)
                    {
                        foreach (var exp in ((IEnumerable<string>)m.Invoke(null, new object[0])))
                        {
                            yield return exp;
                        }
                    }
                }
            }
            yield break;
        }

        /// <summary>
        /// Like GetTranslation, it needs m_translate to have been created by an earlier model
        /// change.
        /// </summary>
        public static int KBLanguageId { get { return m_translate.KBLanguageId; } }
        public static Jalnora.Genexus.Common.CustomTypes.LanguageReference KBLanguageReference { get { return m_translate.KBLanguageReference; } }

        public static string GetTranslation(string message)
        {
            return m_translate.GetTranslation(message);
        }
    }
}
