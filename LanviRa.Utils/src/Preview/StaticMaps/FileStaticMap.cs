/*
 * Base for XML-serializable map entries keyed by file; two entries are equal when their FileName
 * strings match.
 */
using System.Xml.Serialization;

namespace LanviRa.Utils.Preview.StaticMaps
{
	public abstract class FileStaticMap
	{
		[XmlAttribute]
		public string FileName;

		public override bool Equals(object obj)
		{
			if (obj is FileStaticMap)
			{
				return FileName == ((FileStaticMap)obj).FileName;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return FileName.GetHashCode();
		}
	}
}
