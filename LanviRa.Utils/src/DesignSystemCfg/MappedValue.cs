/*
 * XML-bound record pairing a from value with a to value, plus customValue and important flags.
 */
using System.Xml.Serialization;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class MappedValue
	{
		[XmlAttribute("from")]
		public string From;
		[XmlAttribute("to")]
		public string To;
		[XmlAttribute("customValue")]
		public bool CustomValue;
		[XmlAttribute("important")]
		public bool Important;
		public MappedValue()
		{ }
	}
}
