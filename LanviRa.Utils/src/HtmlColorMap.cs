/*
 * Holds one named color as a list of per-variant states matched by case-insensitive variant name,
 * each keeping three HTML color strings: the scheme default, the stored value and the value
 * currently selected. UpdateData brings the list into line with a SchemeColor, and the other
 * methods copy values between the three slots. Only the variant, default and stored strings are
 * written as XML attributes; the selected value and default color name are runtime-only. The
 * map-level color properties read the light state, or the first state when none is light.
 * NeedsToBeSaved compares the three slots to decide whether the map must be persisted.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LanviRa.Utils.DesignSystemCfg;
using Jalnora.Common.Helpers;

namespace LanviRa.Utils
{
	public class HtmlColorMap : IComparable
	{
		/// <summary>
		/// The state for one variant; its Color properties convert the strings through
		/// ColorFromRGBA on each read.
		/// </summary>
		public class ColorState
		{
			public static class Attributes
			{
				public const string ColorVariant = "color-variant";
				public const string DefaultColor = "originalHtml";
				public const string StoredColor = "currentHtml";
			}
			[System.Xml.Serialization.XmlAttribute("color-variant")]
			public string ColorVariant;
			[System.Xml.Serialization.XmlAttribute("originalHtml")]
			public string DefaultHtmlColor;
			[System.Xml.Serialization.XmlAttribute("currentHtml")]
			public string StoredHtmlColor;
			[System.Xml.Serialization.XmlIgnore]
			public string SelectedHtmlColor;
			[System.Xml.Serialization.XmlIgnore]
			public string DefaultColorName;
			[MethodImpl(MethodImplOptions.NoInlining)]
			public ColorState()
			{
			}
			[System.Xml.Serialization.XmlIgnore()]
			public System.Drawing.Color DefaultColor => ColorFromRGBA(DefaultHtmlColor);
			[System.Xml.Serialization.XmlIgnore()]
			public System.Drawing.Color StoredColor => ColorFromRGBA(StoredHtmlColor);
			public System.Drawing.Color SelectedColor => ColorFromRGBA(SelectedHtmlColor);
			/// <summary>
			/// Ordinal string equality, so "#FFF" and "#ffffff" count as different even though they
			/// give the same color.
			/// </summary>
			[System.Xml.Serialization.XmlIgnore()]
			public bool IsDefaultColor => (!(DefaultHtmlColor != SelectedHtmlColor));
			[System.Xml.Serialization.XmlIgnore()]
			public bool ColorChanged => (StoredHtmlColor != SelectedHtmlColor);
			/// <summary>
			/// A memberwise copy is independent of the source because every field is a string.
			/// </summary>
			public HtmlColorMap.ColorState Clone()
			{
				return (HtmlColorMap.ColorState)(this.MemberwiseClone());
			}
			public void SetSelectedValue(string value)
			{
				SelectedHtmlColor = value;
			}
			public void SetDefaultValue(string value)
			{
				DefaultHtmlColor = value;
			}
			public void SetStoredValue(string value)
			{
				StoredHtmlColor = value;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string ToString()
			{
				return string.Concat(new string[]
				{
					this.ColorVariant,
					":",
					this.DefaultHtmlColor
				});
			}
		}
		[System.Xml.Serialization.XmlAttribute("name")]
		public string Name;
		[System.Xml.Serialization.XmlArray("values")]
		[System.Xml.Serialization.XmlArrayItem("value")]
		public System.Collections.Generic.List<HtmlColorMap.ColorState> ColorStates;
		/// <summary>
		/// Set only by FixReadValues and carried by Clone; it lets NeedsToBeSaved return true for a
		/// map that was read in even when no state has changed since.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		private bool m_isReadValue;
		public static HtmlColorMap Empty;
		/// <summary>
		/// Returns null when ColorStates is empty, and the private color properties below then have
		/// no state to read.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HtmlColorMap.ColorState GetDefaultColorState()
		{
			return GetColorState(DesignSystemOptions.Definitions.ColorVariant.Light) ?? ColorStates.FirstOrDefault<HtmlColorMap.ColorState>();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HtmlColorMap.ColorState GetColorState(string variant)
		{
			return ColorStates.Find(delegate(HtmlColorMap.ColorState x)
			{
				return Strings.EqualsIgnoreCase(x.ColorVariant, variant);
			});
		}
		/// <summary>
		/// These forward to the default state, so a dark variant never affects the map-level colors
		/// or ColorChanged.
		/// </summary>
		private string DefaultHtmlColor => GetDefaultColorState().DefaultHtmlColor;
		private string StoredHtmlColor => GetDefaultColorState().StoredHtmlColor;
		private string SelectedHtmlColor => GetDefaultColorState().SelectedHtmlColor;
		public System.Drawing.Color DefaultColor => ColorFromRGBA(DefaultHtmlColor);
		public System.Drawing.Color StoredColor => ColorFromRGBA(StoredHtmlColor);
		public System.Drawing.Color SelectedColor => ColorFromRGBA(SelectedHtmlColor);
		/// <summary>
		/// The default is always overwritten, but the selected value is replaced only when forced
		/// or unset, and the stored value only when unset. User picks therefore survive a scheme
		/// refresh unless forceSelected is true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateData(SchemeColor schemeColor, bool forceSelected)
		{
			foreach (SchemeColor.ColorVariant colorVariant in schemeColor.ColorVariants)
			{
				// A variant in the scheme with no state here gets a new state added to this map.
				HtmlColorMap.ColorState colorState = GetColorState(colorVariant.Name);
				if (colorState == null)
				{
					colorState = new HtmlColorMap.ColorState { ColorVariant = colorVariant.Name };
					ColorStates.Add(colorState);
				}
				colorState.DefaultHtmlColor = colorVariant.HtmlColor;
				if (forceSelected || (colorState.SelectedHtmlColor == null))
				{
					colorState.SelectedHtmlColor = colorVariant.HtmlColor;
				}
				if (colorState.StoredHtmlColor == null)
				{
					colorState.StoredHtmlColor = colorVariant.HtmlColor;
				}
				HtmlColorMap.ColorState targetState = colorState;
				DesignSystemCfg.ColorDefault colorDefault = schemeColor.GetColorDefault(colorVariant.Name);
				targetState.DefaultColorName = (colorDefault == null) ? null : colorDefault.ColorName;
			}
			// The matching states are copied into a new list first, because removing from
			// ColorStates while Where is still enumerating it would throw.
			foreach (HtmlColorMap.ColorState item in new System.Collections.Generic.List<HtmlColorMap.ColorState>(ColorStates.Where((HtmlColorMap.ColorState x) => schemeColor.ColorVariants.Find((SchemeColor.ColorVariant y) => Strings.EqualsIgnoreCase(x.ColorVariant, y.Name)) == null)))
			{
				this.ColorStates.Remove(item);
			}
		}
		/// <summary>
		/// Only variants that already have a state are updated; this method never adds or removes
		/// one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateStoredValue(SchemeColor schemeColor)
		{
			foreach (HtmlColorMap.ColorState colorState in this.ColorStates)
			{
				colorState.SetStoredValue(schemeColor.HtmlColorString(colorState.ColorVariant));
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetSelectedValue(SchemeColor schemeColor)
		{
			foreach (HtmlColorMap.ColorState colorState in this.ColorStates)
			{
				colorState.SetSelectedValue(schemeColor.HtmlColorString(colorState.ColorVariant));
			}
		}
		/// <summary>
		/// The variant must already have a state, since GetColorState returns null for an unknown
		/// name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetSelectedValue(string variant, string htmlValue)
		{
			GetColorState(variant).SetSelectedValue(htmlValue);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetDefaultValue(string variant, string htmlValue)
		{
			GetColorState(variant).SetDefaultValue(htmlValue);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HtmlColorMap()
		{
			this.ColorStates = new System.Collections.Generic.List<HtmlColorMap.ColorState>();
			this.m_isReadValue = false;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HtmlColorMap(string name) : this()
		{
			this.Name = name;
		}
		/// <summary>
		/// Works on a clone so the live map keeps its stored values until the save succeeds.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HtmlColorMap CloneToSave()
		{
			HtmlColorMap clone = this.Clone();
			foreach (HtmlColorMap.ColorState colorState in clone.ColorStates)
			{
				colorState.StoredHtmlColor = colorState.SelectedHtmlColor;
			}
			return clone;
		}
		/// <summary>
		/// Copies stored into selected so a freshly read map starts out unchanged, then marks the
		/// clone as read.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HtmlColorMap FixReadValues()
		{
			HtmlColorMap clone = this.Clone();
			foreach (HtmlColorMap.ColorState colorState in clone.ColorStates)
			{
				colorState.SelectedHtmlColor = colorState.StoredHtmlColor;
			}
			clone.m_isReadValue = true;
			return clone;
		}
		/// <summary>
		/// A deep copy: each state is cloned, so edits to the copy never reach this map.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HtmlColorMap Clone()
		{
			HtmlColorMap htmlColorMap = new HtmlColorMap(this.Name);
			htmlColorMap.ColorStates.AddRange(this.ColorStates.Select((HtmlColorMap.ColorState x) => x.Clone()));
			htmlColorMap.m_isReadValue = this.m_isReadValue;
			return htmlColorMap;
		}
		public bool ColorChanged => StoredHtmlColor != SelectedHtmlColor;
		public bool NeedsLightDarkVariants => GetColorState(DesignSystemOptions.Definitions.ColorVariant.Light) != null && GetColorState(DesignSystemOptions.Definitions.ColorVariant.Dark) != null;
		/// <summary>
		/// True when something changed or the map was read, and at least one state differs from its
		/// default. For example, a read map whose selected colors all equal their defaults is not
		/// saved.
		/// </summary>
		public bool NeedsToBeSaved => (this.ColorStates.Any(delegate(HtmlColorMap.ColorState x)
		{
			return x.ColorChanged;
		}) || this.m_isReadValue) && (this.ColorStates.Any(delegate(HtmlColorMap.ColorState x)
		{
			return !x.IsDefaultColor;
		}));
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			return this.Name;
		}
		/// <summary>
		/// A null or a non-map argument sorts this map first by returning -1; maps are ordered by
		/// name with a culture-sensitive compare.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int CompareTo(object obj)
		{
			HtmlColorMap htmlColorMap;
			if ((htmlColorMap = (obj as HtmlColorMap)) != null)
			{
				return string.Compare(this.Name, htmlColorMap.Name);
			}
			return -1;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static System.Drawing.Color ColorFromRGBA(string rgba)
		{
			if (string.IsNullOrWhiteSpace(rgba))
			{
				return System.Drawing.Color.Transparent;
			}
			// An input that is only "#" leaves an empty string, which fails the hex parse and
			// falls through to FromName.
			string hex = (rgba[0] == '#') ? rgba.Substring(1) : rgba;
			// Shorthand doubles each digit: "#abc" becomes "aabbcc".
			if (hex.Length == 3)
			{
				hex = new string(new char[] { hex[0], hex[0], hex[1], hex[1], hex[2], hex[2] });
			}
			int parsed;
			// Anything that is not hex, such as "red", or more than eight digits, which overflows
			// int, is looked up as a color name using the original string.
			if (!int.TryParse(hex, NumberStyles.HexNumber, null, out parsed))
			{
				return System.Drawing.Color.FromName(rgba);
			}
			int alpha;
			// Digits after the sixth are alpha, so "11223344" gives alpha 0x44 (68) and color
			// "112233".
			if (hex.Length > 6)
			{
				alpha = int.Parse(hex.Substring(6), NumberStyles.HexNumber);
				hex = hex.Substring(0, 6);
			}
			else
			{
				alpha = 255;
			}
			// The inner FromArgb yields alpha 0 for a six-digit value, so the outer call replaces
			// it with the computed alpha.
			return System.Drawing.Color.FromArgb(alpha, System.Drawing.Color.FromArgb(int.Parse(hex, NumberStyles.HexNumber)));
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		static HtmlColorMap()
		{
		}
	}
}
