using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common;

namespace LanviRa.Utils
{
    /// <summary>
    /// The import counterpart of ExportHelper: imports the packages (.xpz) that ship with the tools
    /// into a model, through the host's import service.
    /// </summary>
    public static class ImportExport
    {
        /// <summary>Objects the user may change after the first import; later imports keep them.</summary>
        public static readonly ObjectDefinition[] NeverOverwriteObjects =
        {
            CommonObjects.InitializeEventTypes,
            CommonObjects.TALTALINUserCodeDomain,
        };

        /// <summary>Analyzer objects the tools customize; an import replaces them even when they exist.</summary>
        public static readonly ObjectDefinition[] AuditAnalyzerCustomizedObjects =
        {
            new ObjectDefinition("K2BAuditAnalyzer.UI.Home", ObjClass.WebPanel),
        };

        public static ImportOptions DefaultImportOptions => new ImportOptions();

        public static ImportOptions DoNotOverwriteObjects => new ImportOptions { ImportType = ImportType.OnlyNewObjects };

        /// <summary>Overwrites every object but the listed ones.</summary>
        public class ImportAllButTheseImportType : ImportType
        {
            private readonly ObjectDefinition[] exceptions;
            public ImportAllButTheseImportType(ObjectDefinition[] exceptions) : base(true) { this.exceptions = exceptions; }
            public override bool Overwrites(Guid type, QualifiedName name) => !exceptions.Any(x => x.TypeGuid == type && x.QualifiedName.Equals(name));
        }

        /// <summary>Overwrites none of the objects but the listed ones.</summary>
        public class DoNotOverwriteButThese : ImportType
        {
            private readonly ObjectDefinition[] these;
            public DoNotOverwriteButThese(ObjectDefinition[] these) : base(false) { this.these = these; }
            public override bool Overwrites(Guid type, QualifiedName name) => these.Any(x => x.TypeGuid == type && x.QualifiedName.Equals(name));
        }

        /// <summary>
        /// Imports a package from a folder of the host installation, inside an output section.
        /// A missing package is an error; the result tells whether the import succeeded.
        /// </summary>
        public static bool ImportXPZ(string xpzFileName, string directory, KBModel model, ImportOptions options, string sectionName)
        {
            string file = Path.Combine(Context.InstallDirectory, directory, xpzFileName);
            TALTALINOutput.StartSection(sectionName);
            try
            {
                if (!File.Exists(file))
                {
                    TALTALINOutput.Error("File \"" + file + "\" not found.");
                }
                else
                {
                    foreach (KBObject obj in BLServices.KnowledgeManager.Import(model, file, options))
                        TALTALINOutput.Message("Imported " + obj.TypeDescriptor.Name + " " + obj.QualifiedNameString);
                }
            }
            catch (Exception e)
            {
                TALTALINOutput.Error(e);
            }
            return TALTALINOutput.EndSection();
        }

        /// <summary>Imports one object's definition into the given object.</summary>
        public static void ImportInObject(string objectXml, ImportOptions options, KBObject target)
        {
            BLServices.KnowledgeManager.ImportInto(objectXml, options, target);
        }

        /// <summary>
        /// Imports a language update package. A missing file throws an IOException, which callers
        /// report as a language the tool does not support.
        /// </summary>
        public static bool ImportLanguageUpdate(KBModel model, string languageFile)
        {
            if (!File.Exists(languageFile))
                throw new FileNotFoundException("Language file not found.", languageFile);
            return BLServices.KnowledgeManager.Import(model, languageFile, DefaultImportOptions).Any();
        }

        /// <summary>A package file, read to list its objects and give their definitions.</summary>
        public class Xpz
        {
            public Xpz(string xpzFileName)
            {
                FullXpzFileName = Path.IsPathRooted(xpzFileName) ? xpzFileName : Path.Combine(Context.InstallDirectory, xpzFileName);
            }

            public string FullXpzFileName { get; }

            public IEnumerable<IExportItem> ObjectsInXpz(KBModel model) => BLServices.KnowledgeManager.GetExportItems(FullXpzFileName);

            public XmlNode GetObjectXml(string objectName, Guid type) => GetObjectXml(new QualifiedName(objectName), type);

            public XmlNode GetObjectXml(QualifiedName name, Guid type) => BLServices.KnowledgeManager.GetObjectXml(FullXpzFileName, name, type);
        }
    }
}
