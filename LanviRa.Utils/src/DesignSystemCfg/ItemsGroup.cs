/*
 * XML-serializable titled group of sizable items under one category; the items are written as a
 * sizableItems array and are hidden from property grids.
 */
using System.Collections.Generic;

using System.Xml;
using System.Xml.Serialization;


using Jalnora.Genexus.Common;
using System.ComponentModel;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class ItemsGroup
	{
		[XmlAttribute("title")]
		public string Title;

		[XmlAttribute("category")]
		public ItemCategory Category;

		[Browsable(false)]
		[XmlArray("sizableItems")]
		[XmlArrayItem("sizableItem")]
		public List<SizableItem> SizableItems;

		/// <summary>
		/// Starts with an empty list so AddItem works on a freshly built group.
		/// </summary>
		public ItemsGroup()
		{
			SizableItems = new List<SizableItem>();
		}

		public void AddItem(SizableItem item)
		{
			SizableItems.Add(item);
		}
				/// <summary>
				/// Shows the category name, a colon, then the title.
				/// </summary>
				public override string ToString()
		{
			return string.Format("{0}:{1}", Category, Title);
		}
}
}
