/*
 * XML-bound link from a CSS selector to a property type, with a table translating input values
 * into mapped values.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class SynchedSelector
	{
		[XmlAttribute("type")]
		public CssSelectorTypes SelectorType;
		[XmlAttribute("name")]
		public string SelectorId;
		[XmlAttribute("propertyType")]
		public CfgPropertyTypes PropertyType;

		[XmlArray("mappedValues")]
		[XmlArrayItem("mappedValue")]
		public List<MappedValue> MappedValues;

		[XmlAttribute("previewOnly")]
		public bool PreviewOnly;

		public bool GetMappedValue(string input, out MappedValue outvalue)
		{
			String value = CfgProperty.ParseValue(input, out bool important);
			// Input first goes through CfgProperty.ParseValue, and its important flag is
			// discarded. The first entry whose From equals that text exactly and case-sensitively
			// wins; otherwise outvalue is null and the method returns false.
			outvalue = MappedValues.Find(x => value == x.From);
			return outvalue != null;
		}

		public override string ToString()
		{
			return string.Format("{0}:{1}", SelectorType, SelectorId);
		}

		public SynchedSelector()
		{
			this.PropertyType = CfgPropertyTypes.Generic;
			this.MappedValues = new List<MappedValue>();
		}

		public SynchedSelector Clone()
		{
			// The list is new, but its MappedValue objects are shared with the original.
			return new SynchedSelector
			{
				SelectorType = SelectorType,
				SelectorId = SelectorId,
				PropertyType = PropertyType,
				MappedValues = new List<MappedValue>(this.MappedValues),
				PreviewOnly = PreviewOnly,
			};
		}
	}
}
