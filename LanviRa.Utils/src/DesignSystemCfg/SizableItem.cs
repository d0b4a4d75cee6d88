/*
 * Holds one sizable style setting read from XML: property type, title, CSS selector and variable
 * ids. Its CfgProperty is derived lazily and supplies Identifier and token information. Static
 * IsInList helpers find an item by selector, id and type, or by identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class SizableItem
	{
		[XmlAttribute("type")]
		public CfgPropertyTypes Type;
		[XmlAttribute("title")]
		public string Title;
		[XmlAttribute("selectorType")]
		public CssSelectorTypes SelectorType;
		[XmlAttribute("selectorId")]
		public string SelectorId;
		[XmlAttribute("variableId")]
		public string VariableId;
		[XmlAttribute("defaultValueVariableId")]
		public string DefaultValueVariableId;
		
		/// <summary>
		/// Hidden from property grids; SynchedSelectors returns resolved copies of these entries.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[XmlArray("synchedSelectors")]
		[XmlArrayItem("synchedSelector")]
		public List<SynchedSelector> ReadSynchedSelectors = new List<SynchedSelector>();

		/// <summary>
		/// A set default-value id takes precedence: with VariableId "a" and DefaultValueVariableId
		/// "b" this returns "b"; with only "a" set it returns "a".
		/// </summary>
		public string ActualVariableId()
		{
			return DefaultValueVariableId ?? VariableId;
		}

		/// <summary>
		/// The copy shares the same synched selector list instance but gets its own cloned
		/// CfgProperty, built through the getter first if needed.
		/// </summary>
		public SizableItem Clone()
		{
			return new SizableItem
			{
				Type = this.Type,
				Title = this.Title,
				SelectorType = this.SelectorType,
				SelectorId = this.SelectorId,
				VariableId = this.VariableId,
				DefaultValueVariableId = this.DefaultValueVariableId,
				ReadSynchedSelectors = this.ReadSynchedSelectors,
				m_cfgProperty = this.CfgProperty.Clone(),
			};
		}

		public IEnumerable<SynchedSelector> SynchedSelectors(CfgPropertyTypes parentProperty)
		{
			// Each entry is cloned so replacing a Generic type with the parent's leaves the stored
			// list unchanged.
			foreach (var item in this.ReadSynchedSelectors)
			{
				var selector = item.Clone();
				if (selector.PropertyType == CfgPropertyTypes.Generic)
					selector.PropertyType = parentProperty;
				yield return selector;
			}
		}

		private CfgProperty m_cfgProperty;
		public CfgProperty CfgProperty
		{
			get
			{
				// Built from this item on first access, then cached.
				if (m_cfgProperty == null)
					m_cfgProperty = LanviRa.Utils.DesignSystemCfg.CfgProperty.Create(this);
				return m_cfgProperty;
			}
		}

		public string Identifier
		{
			get
			{
				return this.CfgProperty.Identifier;
			}
		}

		public bool IsVariable
		{
			get
			{
				// Needs both a variable id and a token set on the derived property.
				return VariableId != null && CfgProperty.HasTokenSet;
			}
		}

		public override string ToString()
		{
			return string.Format("{0}-{1}:{2}", Title, this.SelectorType, this.SelectorId);
		}

		public bool IsInList(IEnumerable<SizableItem> list, out SizableItem item)
		{
			return IsInList( list, this.SelectorType, this.SelectorId, Type, out item);
		}

		public static bool IsInList(IEnumerable<SizableItem> list, CssSelectorTypes elementType, string className, CfgPropertyTypes type, out SizableItem item)
		{
			// Returns the first item matching all three keys; item is null when none match.
			item = list.FirstOrDefault(x => x.SelectorType == elementType && x.SelectorId == className && x.Type == type);
			return item != null;
		}

		public static bool IsInList(IEnumerable<SizableItem> list, string identifier, out SizableItem item)
		{
            // Reading Identifier forces CfgProperty creation for each item checked.
            item = list.FirstOrDefault(x => x.Identifier == identifier);
			return item != null;
		}

	}
}
