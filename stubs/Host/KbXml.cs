// Stand-in for the outside host IDE: its knowledge-base storage and export format, as one plain
// XML file per knowledge-base folder (kb.xml) and one XML file inside each .xpz package.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.ModelParts;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;

namespace Jalnora.Host
{
    /// <summary>Reads and writes knowledge bases and object lists as XML.</summary>
    public static class KbXml
    {
        public const string KbFileName = "kb.xml";

        /// <summary>The object kind an element names: a KBObject class of the host or of a loaded package.</summary>
        public static Type TypeOf(string elementName) =>
            AppDomain.CurrentDomain.GetAssemblies().SelectMany(SafeTypes)
                .FirstOrDefault(t => typeof(KBObject).IsAssignableFrom(t) && !t.IsAbstract && string.Equals(t.Name, elementName, StringComparison.OrdinalIgnoreCase));

        private static IEnumerable<Type> SafeTypes(System.Reflection.Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        /// <summary>Opens the knowledge base of a folder: its versions, environments and objects.</summary>
        public static KnowledgeBase Load(string folder)
        {
            folder = Path.GetFullPath(folder);
            var root = XDocument.Load(Path.Combine(folder, KbFileName)).Root;
            var kb = new KnowledgeBase(folder, (string)root.Attribute("name") ?? Path.GetFileName(folder));
            ReadProperties(root.Element("Properties"), kb.Properties);
            foreach (var v in root.Elements("Version"))
            {
                var version = kb.AddVersion((string)v.Attribute("name") ?? kb.Name, null);
                ReadProperties(v.Element("Properties"), version.Model);
                foreach (var e in v.Elements("Environment"))
                {
                    var environment = version.AddEnvironment((string)e.Attribute("name"));
                    ReadEnvironment(e, environment.TargetModel);
                }
                StoreObjects(v.Element("Objects"), version.Model);
                foreach (var e in v.Elements("Environment"))
                    StoreObjects(e.Element("Objects"), version.Environments.First(x => x.Name == (string)e.Attribute("name")).TargetModel);
            }
            // The language the knowledge base translates to is its own: the language object of that name, if any.
            if (kb.Properties.GetPropertyValue("KBLanguage") is string language && kb.Properties.GetPropertyValue("TranslateToLanguageId") == null)
                kb.Properties.SilentSetPropertyValue("TranslateToLanguageId", new Jalnora.Genexus.Common.CustomTypes.LanguageReference(
                    kb.DesignModel.Objects.OfType<Language>().FirstOrDefault(l => l.Name == language)?.Key ?? new EntityKey(typeof(Language).GUID, 0), language));
            kb.Open();
            return kb;
        }

        private static void ReadEnvironment(XElement e, KBModel target)
        {
            ReadProperties(e.Element("Properties"), target);
            foreach (var g in e.Elements("Generator"))
            {
                var generator = new GxGenerator(target, (string)g.Attribute("name"));
                ReadProperties(g, generator.Properties);
                target.Parts.Get<GeneratorsPart>().Generators.Add(generator);
            }
            foreach (var d in e.Elements("DataStore"))
            {
                Enum.TryParse((string)d.Attribute("dbms"), true, out DbmsType dbms);
                var dataStore = new GxDataStore(target, (string)d.Attribute("name"), (int)dbms);
                ReadProperties(d, dataStore.Properties);
                target.Parts.Get<DataStoresPart>().DataStores.Add(dataStore);
            }
        }

        private static void ReadProperties(XElement parent, PropertiesObject bag)
        {
            if (parent == null) return;
            foreach (var p in parent.Elements("Property"))
                bag.SilentSetPropertyValue((string)p.Attribute("name"), p.Value);
        }

        private static IEnumerable<XElement> WriteProperties(PropertiesObject bag) =>
            bag.PropertyNames.Where(n => bag.GetPropertyValue(n) != null && !(bag.GetPropertyValue(n) is KBObjectReference))
                .Select(n => new XElement("Property", new XAttribute("name", n), PropertyValueStrings.ToText(bag.GetPropertyValue(n))));

        /// <summary>Creates the objects an Objects element lists; saved ones go through the host's save.</summary>
        public static List<KBObject> ReadObjects(XElement objects, KBModel model, bool save) => ReadObjects(objects, model, save ? (Action<KBObject>)(o => o.Save()) : o => { });

        /// <summary>Puts the objects of a knowledge base file in the model, as stored ones (no save events).</summary>
        private static void StoreObjects(XElement objects, KBModel model) => ReadObjects(objects, model, o => { o.MarkSaved(); model.Store(o); });

        private static List<KBObject> ReadObjects(XElement objects, KBModel model, Action<KBObject> keep)
        {
            var result = new List<KBObject>();
            if (objects == null) return result;
            // Attributes and domains first, so that structures and variables can name them.
            foreach (var element in objects.Elements().OrderBy(x => x.Name.LocalName == "Attribute" || x.Name.LocalName == "Domain" ? 0 : 1))
            {
                Type type = TypeOf(element.Name.LocalName);
                if (type == null) continue;
                var obj = ReadObject(element, model, type);
                keep(obj);
                result.Add(obj);
            }
            return result;
        }

        private static KBObject ReadObject(XElement element, KBModel model, Type type)
        {
            var name = new QualifiedName(((string)element.Attribute("module") is string m && m.Length > 0 ? m + "." : "") + (string)element.Attribute("name"));
            var obj = KBObject.Get(model, type.GUID, name) ?? (KBObject)Activator.CreateInstance(type, model);
            return Apply(element, obj, name);
        }

        public static KBObject Apply(XElement element, KBObject obj) =>
            Apply(element, obj, new QualifiedName(((string)element.Attribute("module") is string m && m.Length > 0 ? m + "." : "") + (string)element.Attribute("name")));

        private static KBObject Apply(XElement element, KBObject obj, QualifiedName name)
        {
            KBModel model = obj.Model;
            obj.Name = name.ObjectName;
            obj.Description = (string)element.Attribute("description") ?? obj.Description;
            if (name.ModuleName.Length > 0) obj.Module = EnsureModule(model, name.ModuleName);
            if (obj is ITypedObject typed && element.Attribute("type") != null) ReadType(element, typed);
            ReadProperties(element.Element("Properties"), obj);
            if (element.Element("Source") != null) obj.Parts.Get<SourcePart>().Source = element.Element("Source").Value;
            if (element.Element("Rules") != null) obj.Parts.Get<RulesPart>().Source = element.Element("Rules").Value;
            foreach (var v in element.Elements("Variable"))
            {
                var variable = new Variable((string)v.Attribute("name"), obj.Parts.Get<VariablesPart>());
                if (!DataType.ParseInto(model, (string)v.Attribute("type") ?? "", variable)) ReadType(v, variable);
                obj.Parts.Get<VariablesPart>().Add(variable);
            }
            if (obj is Transaction trn && element.Element("Level") != null)
                ReadLevel(element.Element("Level"), trn.Structure.Root, model);
            return obj;
        }

        private static void ReadType(XElement e, ITypedObject typed)
        {
            if (Enum.TryParse((string)e.Attribute("type"), true, out eDBType t)) typed.Type = t;
            typed.Length = (int?)e.Attribute("length") ?? 0;
            typed.Decimals = (int?)e.Attribute("decimals") ?? 0;
            typed.IsCollection = (bool?)e.Attribute("collection") ?? false;
        }

        private static void ReadLevel(XElement e, TransactionLevel level, KBModel model)
        {
            level.Name = (string)e.Attribute("name") ?? level.Name;
            string tableName = (string)e.Attribute("table") ?? level.Name;
            var table = KBObject.Get(model, ObjClass.Table, new QualifiedName(tableName)) as Table;
            if (table == null)
            {
                table = new Table(model) { Name = tableName, Description = level.Name };
                table.Save();
            }
            level.AssociatedTable = table;
            foreach (var a in e.Elements("Attribute"))
            {
                var attribute = Jalnora.Genexus.Common.Objects.Attribute.Get(model, (string)a.Attribute("name"));
                if (attribute == null) continue;
                var transactionAttribute = new TransactionAttribute(level, attribute)
                {
                    IsKey = (bool?)a.Attribute("key") ?? false,
                    IsForeignKey = (bool?)a.Attribute("foreignKey") ?? false,
                    IsInferred = (bool?)a.Attribute("inferred") ?? false,
                    IsNullable = (bool?)a.Attribute("nullable") ?? false,
                };
                ReadProperties(a.Element("Properties"), transactionAttribute.Properties);
                level.Attributes.Add(transactionAttribute);
            }
            foreach (var child in e.Elements("Level"))
            {
                var sub = new TransactionLevel(level.Structure, (string)child.Attribute("name"));
                level.Levels.Add(sub);
                ReadLevel(child, sub, model);
            }
        }

        private static Module EnsureModule(KBModel model, string qualifiedName)
        {
            Module parent = Module.GetRoot(model);
            string path = "";
            foreach (string part in qualifiedName.Split('.'))
            {
                path = path.Length == 0 ? part : path + "." + part;
                var module = Module.Get(model, new QualifiedName(path));
                if (module == null)
                {
                    module = new Module(model) { Name = part, Module = parent };
                    module.Save();
                }
                parent = module;
            }
            return parent;
        }

        /// <summary>The XML of one object, in the form ReadObjects reads.</summary>
        public static XElement WriteObject(KBObject obj)
        {
            var e = new XElement(obj.GetType().Name, new XAttribute("name", obj.Name ?? ""));
            if (obj.Module != null && !obj.Module.IsRoot) e.Add(new XAttribute("module", obj.Module.QualifiedNameString));
            if (obj.Description != null) e.Add(new XAttribute("description", obj.Description));
            if (obj is ITypedObject typed) e.Add(TypeAttributes(typed));
            var props = WriteProperties(obj).ToList();
            if (props.Count > 0) e.Add(new XElement("Properties", props));
            foreach (var part in obj.Parts)
            {
                switch (part)
                {
                    case RulesPart rules: e.Add(new XElement("Rules", rules.Source)); break;
                    case SourcePart source: e.Add(new XElement("Source", source.Source)); break;
                    case VariablesPart variables:
                        foreach (var v in variables.Variables)
                            e.Add(new XElement("Variable", new XAttribute("name", v.Name), new XAttribute("type", new DataType(v).ToString())));
                        break;
                    case TransactionStructurePart structure: e.Add(WriteLevel(structure.Root)); break;
                }
            }
            return e;
        }

        private static IEnumerable<XAttribute> TypeAttributes(ITypedObject typed)
        {
            yield return new XAttribute("type", typed.Type);
            yield return new XAttribute("length", typed.Length);
            yield return new XAttribute("decimals", typed.Decimals);
            if (typed.IsCollection) yield return new XAttribute("collection", true);
        }

        private static XElement WriteLevel(TransactionLevel level) =>
            new XElement("Level", new XAttribute("name", level.Name ?? ""), level.AssociatedTable == null ? null : new XAttribute("table", level.AssociatedTable.Name),
                level.Attributes.Select(a => new XElement("Attribute", new XAttribute("name", a.Attribute.Name),
                    a.IsKey ? new XAttribute("key", true) : null, a.IsForeignKey ? new XAttribute("foreignKey", true) : null, a.IsInferred ? new XAttribute("inferred", true) : null, a.IsNullable ? new XAttribute("nullable", true) : null,
                    a.Properties.PropertyNames.Any() ? new XElement("Properties", WriteProperties(a.Properties)) : null)),
                level.Levels.Select(WriteLevel));

        /// <summary>Writes the objects, with the attributes and domains they use, to an export XML file.</summary>
        public static void WriteExport(string file, IEnumerable<KBObject> objects)
        {
            var list = objects.Where(o => o != null).ToList();
            var used = list.OfType<Transaction>().SelectMany(t => t.Structure.GetLevels()).SelectMany(l => l.Attributes).Select(a => (KBObject)a.Attribute);
            var all = used.Except(list).Distinct().Concat(list);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            new XDocument(new XElement("ExportFile", new XElement("Objects", all.Select(WriteObject)))).Save(file);
        }

        /// <summary>The export XML of an .xml file or of the one XML entry inside an .xpz.</summary>
        public static XDocument ReadExport(string file)
        {
            // An export file is its XML, zipped or (as the package's own exports ship) plain.
            using (var head = File.OpenRead(file))
                if (head.ReadByte() != 'P' || head.ReadByte() != 'K')
                    return XDocument.Load(file);
            using (var zip = ZipFile.OpenRead(file))
            {
                var entry = zip.Entries.First(x => x.FullName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase));
                using (var stream = entry.Open()) return XDocument.Load(stream);
            }
        }

        /// <summary>
        /// Copies the design model into a target model: the target's objects are replaced by
        /// copies of the design model's, as the host does after a database reorganization.
        /// </summary>
        public static void CopyModel(KBModel from, KBModel to)
        {
            foreach (var obj in to.Objects.ToList()) to.Remove(obj);
            foreach (var source in from.Objects.Where(o => !(o is Module)).OrderBy(o => o is Jalnora.Genexus.Common.Objects.Attribute || o is Domain ? 0 : 1).ToList())
            {
                var copy = ReadObject(WriteObject(source), to, source.GetType());
                copy.MarkSaved();
                to.Store(copy);
            }
        }

        /// <summary>
        /// The tables whose definition differs between two models: present in one only, or with
        /// other attributes, keys or types.
        /// </summary>
        public static IEnumerable<string> ChangedTables(KBModel design, KBModel target)
        {
            string Describe(KBModel model, string table) => string.Join(";", model.Objects.OfType<Transaction>()
                .SelectMany(t => t.Structure.GetLevels()).Where(l => l.AssociatedTable?.Name == table).SelectMany(l => l.Attributes)
                .Select(a => a.Attribute.Name + ":" + new DataType(a.Attribute) + (a.IsKey ? ":key" : "")).Distinct().OrderBy(x => x));
            var names = design.Objects.OfType<Table>().Select(t => t.Name).Union(target.Objects.OfType<Table>().Select(t => t.Name), StringComparer.OrdinalIgnoreCase);
            return names.Where(n => Describe(design, n) != Describe(target, n)).ToList();
        }

        /// <summary>A copy of the object in the same model, not saved.</summary>
        public static KBObject Clone(KBObject obj) => Apply(WriteObject(obj), (KBObject)Activator.CreateInstance(obj.GetType(), obj.Model), obj.QualifiedName);
    }
}
