using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common.Objects;

namespace LanviRa.Utils
{
	public static class ExportHelper
	{
		/// <summary>
		/// This replaces only a trailing "XPZ" in any case. For example, "Kb.xpz" becomes "Kb.xml",
		/// while a name without that ending is returned unchanged, so the XML path equals the
		/// output path.
		/// </summary>
		static readonly Regex extension = new Regex(@"XPZ$", RegexOptions.IgnoreCase);
		private static string temporaryPath = FileUtils.GetTemporaryDirectory("TALTALINTemp");

		private static bool OutputIsXPZ(string outputFile)
		{
			return outputFile.EndsWith(".xpz", StringComparison.InvariantCultureIgnoreCase);
		}

		public static string GetXmlOutputFile(string outputFile)
		{
			// Genexus export uses the xpz_file_path when exporting into zip format, forcing the extension to XML
            return extension.Replace(outputFile, "xml");
        }

		public static bool ZipResultIfNecessary(string xpzFileName, bool result, bool forceZip = false)
		{
			// When the export failed or the target is not an .xpz, the export result is returned
			// as is and nothing is zipped.
			if (result && OutputIsXPZ(xpzFileName))
			{
				string xmlFileName = GetXmlOutputFile(xpzFileName);
				// The intermediate XML is deleted only when the zip step reports success. After a
				// failed zip the XML stays next to the package.
				bool zipped = ZipResultIfNecessary(xmlFileName, xpzFileName, forceZip);
				if (zipped)
				{
					FileUtils.Delete(xmlFileName);
				}
				return zipped;
			}
			else
			{
				return result;
			}
		}

		/// <summary>
		/// Compares the new XML with the first entry of the existing package and rewrites the
		/// package only when they differ, or when forceZip is set or the package does not exist
		/// yet. It returns false only when writing the zip fails, so "not updated" still counts as
		/// success.
		/// </summary>
		public static bool ZipResultIfNecessary(string xmlFileName, string xpzFileName, bool forceZip = false)
		{
			bool result = true;
			// result has to be 'true' for the 'forceZip' update

			if (!forceZip && File.Exists(xpzFileName))
			{
				using (FileStream stream = new FileStream(xpzFileName, FileMode.Open))
				using (ZipArchive za = new ZipArchive(stream, ZipArchiveMode.Read))
				{
					if (za.Entries.Count > 0)
					{
						// Assumes only one entry
						using (Stream entryFrom = za.Entries[0].Open())
						using (Stream fileTo = new FileStream(xmlFileName, FileMode.Open))
						{
							// Equal content (ignoring the attributes removed below) leaves result
							// false, so the existing package and its timestamp stay untouched.
							result = !StreamsAreEqual(entryFrom, fileTo);
						}
					}
				}
			}

			// This is also true when the package exists but has no entries, so an empty archive is
			// always rewritten.
			if (result)
			{
				try
				{
					// FileMode.Create truncates any existing package, so the new archive holds
					// exactly one entry named after the XML file.
					using (FileStream stream = new FileStream(xpzFileName, FileMode.Create))
					using (ZipArchive za = new ZipArchive(stream, ZipArchiveMode.Create))
					{
						za.CreateEntryFromFile(xmlFileName, Path.GetFileName(xmlFileName));
					}
					TALTALINOutput.Message("File '" + xpzFileName + "' was updated.");
				}
				catch (Exception)
				{
					Jalnora.Architecture.Common.Services.CommonServices.Output.AddErrorLine("Could not create zip file: " + xpzFileName);
					return false;
				}

				return true;
			}
			else
			{
				TALTALINOutput.Warning("File '" + xpzFileName + "' was NOT updated.");
			}

			return true;
		}

		private static bool StreamsAreEqual(Stream stream1, Stream stream2)
		{
			// Read XML while skipping encoding tag

			string input;
			string output;
			using (StreamReader reader1 = new StreamReader(stream1, Encoding.UTF8))
			using (StreamReader reader2 = new StreamReader(stream2, Encoding.UTF8))
			{
				input = reader1.ReadToEnd();

				output = reader2.ReadToEnd();
			}

			XmlDocument docInput = new XmlDocument();
			docInput.LoadXml(input);

			XmlDocument docOutput = new XmlDocument();
			docOutput.LoadXml(output);

			RemoveChecksumProperties(docInput);
			RemoveChecksumProperties(docOutput);

			// Both documents are parsed and re-serialized before comparing, so differences in
			// whitespace between attributes or in quoting do not count as changes.
			return docInput.OuterXml == docOutput.OuterXml;
		}

		/// <summary>
		/// Only these four attributes on Object elements are stripped. They change on every export
		/// even when the content does not, so any other difference still triggers a rewrite.
		/// </summary>
		private static void RemoveChecksumProperties(XmlDocument doc)
		{
			// Remove attributes as we cannot “ignore” them.

			// Gets all the Objects
			foreach (XmlNode node in doc.SelectNodes(@"//Object"))
			{
				// Removes these attributes
				if (node.Attributes["server_checksum"] != null)
				{
					node.Attributes.Remove(node.Attributes["server_checksum"]);
				}

				if (node.Attributes["versionDate"] != null)
				{
					node.Attributes.Remove(node.Attributes["versionDate"]);
				}

				if (node.Attributes["lastUpdate"] != null)
				{
					node.Attributes.Remove(node.Attributes["lastUpdate"]);
				}

				if (node.Attributes["checksum"] != null)
				{
					node.Attributes.Remove(node.Attributes["checksum"]);
				}
			}
		}

		public static bool ExportLanguage(KBModel designModel, string path, string languageName, string messagesPrefix)
		{
			string exportFile = Path.Combine(path, languageName + ".xpz");

			Jalnora.Genexus.Common.Objects.Language lingua = Jalnora.Genexus.Common.Objects.Language.Get(designModel, languageName);

			// XML file exported "filtered"
			ExportOptions options = new ExportOptions();
			options.IncludeUntranslatedMessages = false;
			options.IncludeGeneXusMessages = false;
			bool success = BLServices.KnowledgeManager.Export(designModel, new KBObject[] { lingua }, Path.Combine(path, languageName + ".xml"), options);
			if (success)
			{
				string output;

				// We must remove the unused messages, or they will be "passed" when importing
				using (FileStream stream = new FileStream(Path.Combine(path, languageName + ".xml"), FileMode.Open))
				using (StreamReader sReader = new StreamReader(stream, Encoding.UTF8))
				{
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(sReader.ReadToEnd());

					// Nodes are collected first and removed afterwards, because removing them
					// while iterating the SelectNodes result would disturb the enumeration.
					List<XmlNode> nodesToRemove = new List<XmlNode>();

					foreach (XmlNode node in doc.SelectNodes(@"//Entry"))
					{
						// Messages with the prefix are kept and marked as internal, the rest are removed
						if (node.SelectSingleNode(@"./Message").InnerText.StartsWith(messagesPrefix))
						{
							node.SelectSingleNode(@"./Type").InnerText = "Internal";
						}
						else
						{
							nodesToRemove.Add(node);
						}
					}

					foreach (XmlNode node in nodesToRemove)
					{
						node.ParentNode.RemoveChild(node);
					}

					output = doc.OuterXml;
				}

				// The filtered document overwrites the raw export, and this file is then the one
				// zipped into languageName.xpz.
				File.WriteAllText(Path.Combine(path, languageName + ".xml"), output);
			}
			else
			{
				return false;
			}

			return ZipResultIfNecessary(exportFile, success);
		}

		/// <summary>
		/// Exports a list of objects to an XML or XPZ file.
		/// 
		/// This method will eventually create an XML file at the specified location
		/// with the exported objects.
		/// 
		/// If the location to the file has a .XPZ extension, the method will zip the
		/// resulting XML. The resulting XPZ file will contain the XML file.
		/// 
		/// In the event of the XPZ file already existing, but the new XML being the same
		/// as the one in the XPZ, the latter will NOT be updated.
		/// </summary>
		public static bool Export(KBModel model, IEnumerable<KBObject> objects, IEnumerable<ExportAction> actions, string outputFile, ExportOptions options)
		{
			var result = BLServices.KnowledgeManager.Export(model, objects, actions, GetXmlOutputFile(outputFile), options);
			return ZipResultIfNecessary(outputFile, result);
		}

		public static bool Export(KBModel model, IEnumerable<Entity> objects, IEnumerable<ExportAction> actions, string outputFile, ExportOptions options)
		{
			var result = BLServices.KnowledgeManager.Export(model, objects, actions, GetXmlOutputFile(outputFile), options);
			return ZipResultIfNecessary(outputFile, result);
		}

		public static bool Export(KBModel model, IEnumerable<EntityKey> objects, IEnumerable<ExportAction> actions,
			string outputFile, ExportOptions options)
		{
			var result = BLServices.KnowledgeManager.Export(model, objects, actions, GetXmlOutputFile(outputFile), options);
			return ZipResultIfNecessary(outputFile, result);
		}

		public static bool Export(KBModel model, IEnumerable<KBObject> objects, string outputFile, ExportOptions options, bool forceZip = false)
		{
			var result = BLServices.KnowledgeManager.Export(model, objects, GetXmlOutputFile(outputFile), options);
			return ZipResultIfNecessary(outputFile, result, forceZip);
		}

		public static bool Export(KBModel model, IEnumerable<EntityKey> objects, string outputFile, ExportOptions options)
		{
			var result = BLServices.KnowledgeManager.Export(model, objects, GetXmlOutputFile(outputFile), options);
			return ZipResultIfNecessary(outputFile, result);
		}

		public static string GetExportFile(string sourceFile)
		{
			if (StringComparer.InvariantCultureIgnoreCase.Equals(Path.GetExtension(sourceFile), ".xml"))
			{
				return sourceFile;
			}

			try
			{
				// Only the first entry is extracted. Its name is built from the source name plus a
				// temporary-file part, so repeated reads of the same package do not collide.
				using (var zip = new ZipArchive(new FileStream(sourceFile, FileMode.Open), ZipArchiveMode.Read))
				{
					var entry = zip.Entries[0];
					var tempFile = Path.Combine(temporaryPath, FileUtils.GetTemporaryFile(Path.GetFileNameWithoutExtension(sourceFile)) + ".xml");
					entry.ExtractToFile(tempFile);
					return tempFile;
				}
			}
			catch (InvalidDataException)
			{
				return sourceFile;
			}
		}

		public static void CreateExportFile(string exportFile, string exportXml)
		{
			var doc = new XmlDocument();
			doc.LoadXml(exportXml);
			var tmpxml = GetXmlOutputFile(exportFile);
			using (var w = new XmlTextWriter(tmpxml, Encoding.UTF8))
			{
				w.Formatting = Formatting.Indented;
				doc.WriteContentTo(w);
			}
			// The package is written only for an .xpz target; otherwise the indented XML is the
			// export file. The XML is removed only after a successful zip.
			if (OutputIsXPZ(exportFile) && ZipResultIfNecessary(tmpxml, exportFile))
				FileUtils.Delete(tmpxml);
		}
	}
}
