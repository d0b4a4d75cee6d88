/*
 * Defines the XML-serialized design system configuration. It holds color entries, either single
 * theme colors or groups of them, which share the description handling in StyleColor. It also
 * holds web layout sets whose layouts resolve to WebPanel objects in a KBModel. Sample panel
 * references are built on first use and then reused.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using System.ComponentModel;

namespace LanviRa.Utils.DesignSystemCfg
{
	/// <summary>
	/// Description falls back to Name when no description attribute was read.
	/// </summary>
	public class ThemeColor : StyleColor
	{
		[XmlAttribute("name")]
		public string Name;
		[XmlAttribute("visible")]
		public bool Visible = true;
		[XmlArray("colorDefaults"), XmlArrayItem("colorDefault")]
		public List<ColorDefault> ColorDefaults;
		
		[XmlIgnore]
		public override string Description
		{
			get
			{
				if (base.Description != null)
					return base.Description;
				return this.Name;
			}
		}
		
		public override string ToString()
		{
			// This uses the base Description, which is the raw attribute, so it skips the Name
			// fallback.
			return this.Name + ":" + base.Description;
		}
	}
	public class ColorDefault
	{
		[XmlAttribute("color-variant")]
		public string ColorVariant;
		[XmlAttribute("colorName")]
		public string ColorName;
		
		public ColorDefault Clone()
		{
			// The copy is shallow, and both fields are strings.
			return (ColorDefault)this.MemberwiseClone();
		}
		public override string ToString()
		{
			return this.ColorVariant + ":" + this.ColorName;
		}
	}
	public class StyleColorGroup : StyleColor
	{
		[XmlIgnore]
		public override string Description
		{
			get
			{
				if (base.Description != null)
					return base.Description;
				// Groups without a description attribute show this placeholder text.
				return "No description set";
			}
		}
		[XmlArray("colors"), XmlArrayItem("color")]
		public List<ThemeColor> Colors = new List<ThemeColor>();
	}
	/// <summary>
	/// XmlInclude lets XmlSerializer read and write both derived types wherever a StyleColor is
	/// declared.
	/// </summary>
	[
	XmlInclude(typeof(StyleColorGroup)),
	XmlInclude(typeof(ThemeColor)),
	]
	public abstract class StyleColor
	{
		/// <summary>
		/// Holds the raw attribute value. Browsable(false) hides it from property grids, and
		/// Description exposes it instead.
		/// </summary>
		[XmlAttribute("description"), Browsable(false)]
		public string readDescription;
		
		[XmlIgnore]
		public virtual string Description
		{
			get
			{
				return this.readDescription;
			}
		}
	}

	
	public class WebLayout : RefToXpz
	{
		[XmlAttribute("formComponentSample")]
		public string FormComponentSampleName;
		[XmlAttribute("gridComponentSample")]
		public string GridComponentSampleName;
		

		/// <summary>
		/// Passes the WebPanel type GUID to the base reference, so the layout names a web panel.
		/// </summary>
		public WebLayout()
			: base(typeof(WebPanel).GUID) { }
		 
		public WebPanel FormComponentSample(KBModel model)
		{
			// We explicitly avoid NPE'ing here in case this was not set.
			if(FormComponentSampleName == null)
				return null;
			// The reference is created on the first call and cached. Later calls reuse it even if
			// FormComponentSampleName changes.
			if(m_formComponentLayout == null)
				m_formComponentLayout = new RefToWebPanel(FormComponentSampleName);
			return m_formComponentLayout.Get(model) as WebPanel;
		}

		public WebPanel GridComponentSample(KBModel model)
		{
			// We explicitly avoid NPE'ing here in case this was not set.
			if(GridComponentSampleName == null)
				return null;
			if(m_gridComponentLayout == null)
				m_gridComponentLayout = new RefToWebPanel(GridComponentSampleName);
			return m_gridComponentLayout.Get(model) as WebPanel;
		}

		private RefToWebPanel m_formComponentLayout;
		private RefToWebPanel m_gridComponentLayout;
		
		/// <summary>
		/// Get is hidden with new, not overridden. A call made through a RefToXpz-typed variable
		/// still runs the base method.
		/// </summary>
		public new WebPanel Get(KBModel model)
		{
			return base.Get(model) as WebPanel;
		}
	}
	
	public class WebLayoutSet
	{
		[XmlAttribute("description")]
		public string Description;
		[XmlAttribute("gridSample")]
		public string GridSampleObjectName;
		[XmlAttribute("nonGridSample")]
		public string NonGridSampleObjectName;

		[XmlArray("webLayouts"), XmlArrayItem("webLayout")]
		public List<WebLayout> WebLayouts;
		
		public WebPanel GetLayoutObject(KBModel model, WebLayout webLayout)
		{
			WebPanel panel = (WebPanel) webLayout.Get(model);
			// A missing panel only logs a warning naming the layout and the configuration file.
			// The caller still receives null.
			if(panel == null)
				TALTALINOutput.Warning("Web Layout '" + webLayout.Name + "' referenced by '" + DesignSystemCfg.DesignSystemCfgXmlName + "' does not exist.", null);
			return panel;
		}

		[XmlIgnore]
		public string ActualGridSampleObjectName
		{
			// When no grid sample is named, the first layout is used. This needs WebLayouts to be
			// non-empty, or the index throws.
			get { return this.GridSampleObjectName ?? this.WebLayouts[0].Name; }
		}
		/// <summary>
		/// Matching here is case-sensitive, unlike GetWebLayout. It returns null when no layout has
		/// that name.
		/// </summary>
		public WebLayout GridSampleLayout { get { return this.WebLayouts.FirstOrDefault(x => x.Name == this.ActualGridSampleObjectName); } }
		public WebLayout NonGridSampleLayout
		{
			get
			{
				if (this.NonGridSampleObjectName == null)
					return null;
				return this.WebLayouts.FirstOrDefault(x => x.Name == this.NonGridSampleObjectName);
			}
		}

		public WebLayout GetWebLayout(string name)
		{
			// string.Compare with ignoreCase true makes the lookup case-insensitive. It returns
			// null when nothing matches.
			return WebLayouts.FirstOrDefault(x => string.Compare(x.Name, name, true) == 0);
		}
		public override string ToString()
		{
			return this.Description;
		}
		
		public WebLayoutSet()
		{
			// Starts with an empty list, so the lookups never see a null WebLayouts when the XML
			// has no webLayouts element.
			this.WebLayouts = new List<WebLayout>();
		}
	}
}
