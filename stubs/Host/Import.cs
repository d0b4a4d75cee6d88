// Stand-in for the outside host IDE's SDK (import): options, import types and the import service
// that creates the objects an export file lists.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.Architecture.Common.Services
{
    /// <summary>Decides which objects of a package an import writes.</summary>
    public class ImportType
    {
        public static readonly ImportType AllObjects = new ImportType(true);
        public static readonly ImportType OnlyNewObjects = new ImportType(false);
        private readonly bool overwrite;
        protected ImportType(bool overwrite) { this.overwrite = overwrite; }

        /// <summary>Whether an object of this name that the model already has is replaced.</summary>
        public virtual bool Overwrites(Guid type, QualifiedName name) => overwrite;
    }

    public class ImportOptions
    {
        public enum ObjectIdentityType { IdentityByGuid, IdentityByName, IdentityByGuidAndLevelName }
        public enum ThemeClassConflict { Fail, OverwriteTablesAndResolveTransactionConflicts }
        public enum ThemeOptions { ImportCustomization, DoNotImportCustomization }

        public bool AutomaticBackup { get; set; } = true;
        public bool FailIfCantDelete { get; set; } = true;
        public ObjectIdentityType IdentityType { get; set; }
        public ImportType ImportType { get; set; } = ImportType.AllObjects;
        public ThemeClassConflict ClassConflicts { get; set; }
        public ThemeOptions ThemeImportBehavior { get; set; }
    }

    /// <summary>An object listed in an export file.</summary>
    public interface IExportItem { }

    public partial class KnowledgeManagerService
    {
        /// <summary>Imports the objects of an export file; returns the objects it wrote.</summary>
        public List<KBObject> Import(KBModel model, string file, ImportOptions options)
        {
            var objects = Jalnora.Host.KbXml.ReadExport(file).Root.Element("Objects");
            var written = new List<KBObject>();
            foreach (var e in objects.Elements().ToList())
            {
                var name = new QualifiedName(((string)e.Attribute("module") is string m && m.Length > 0 ? m + "." : "") + (string)e.Attribute("name"));
                Type type = Jalnora.Host.KbXml.TypeOf(e.Name.LocalName);
                if (type == null) continue;
                if (KBObject.Get(model, type.GUID, name) != null && !options.ImportType.Overwrites(type.GUID, name)) continue;
                written.AddRange(Jalnora.Host.KbXml.ReadObjects(new XElement("Objects", e), model, true));
            }
            return written;
        }

        /// <summary>The objects an export file lists.</summary>
        public IEnumerable<IExportItem> GetExportItems(string file) =>
            Jalnora.Host.KbXml.ReadExport(file).Root.Element("Objects").Elements().Where(e => Jalnora.Host.KbXml.TypeOf(e.Name.LocalName) != null).Select(e => (IExportItem)new ExportItem(e)).ToList();

        /// <summary>The export XML of one object of an export file, or null.</summary>
        public System.Xml.XmlNode GetObjectXml(string file, QualifiedName name, Guid type)
        {
            var found = Jalnora.Host.KbXml.ReadExport(file).Root.Element("Objects").Elements()
                .FirstOrDefault(e => Jalnora.Host.KbXml.TypeOf(e.Name.LocalName)?.GUID == type && new ExportItem(e).Name.Equals(name));
            if (found == null) return null;
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml(found.ToString());
            return doc.DocumentElement;
        }

        private class ExportItem : IExportItem
        {
            public ExportItem(XElement e)
            {
                string module = (string)e.Attribute("module");
                Name = new QualifiedName((string.IsNullOrEmpty(module) ? "" : module + ".") + (string)e.Attribute("name"));
            }
            public QualifiedName Name { get; }
        }

        /// <summary>Writes one object's export XML into the given object.</summary>
        public void ImportInto(string objectXml, ImportOptions options, KBObject target) => Jalnora.Host.KbXml.Apply(XElement.Parse(objectXml), target);
    }
}
