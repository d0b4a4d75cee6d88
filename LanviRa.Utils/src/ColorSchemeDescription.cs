/*
 * Holds color schemes mapped to XML: each named scheme keeps a list of named colors with their
 * HTML color strings, lets callers look a color up by name, and can make a deep copy.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LanviRa.Utils
{
	public class ColorSchemeDescription
	{
		[XmlAttribute("name")]
		public string Name;

		[XmlArray("colors")]
		[XmlArrayItem("color")]
		public List<ColorDescription> Colors;

		public String GetHtmlColor(string colorName)
		{
			// Returns the first entry whose name matches exactly, so later entries with the same
			// name are ignored. An unknown name gives null rather than throwing.
			ColorDescription color = Colors.FirstOrDefault(x => x.Name == colorName);
			if (color == null) return null;
			return color.HtmlColorString;
		}

		public ColorSchemeDescription()
		{
			Colors = new List<ColorDescription>();
		}

		public ColorSchemeDescription Clone()
		{
			ColorSchemeDescription c = new ColorSchemeDescription() { Name = Name };

			// Builds new ColorDescription objects, so changing the clone's colors leaves the
			// original scheme untouched.
			foreach (ColorDescription cd in Colors)
				c.Colors.Add(new ColorDescription() { Name = cd.Name, HtmlColorString = cd.HtmlColorString });
			return c;
		}

        public override string ToString()
        {
            // An unset name shows as an empty string.
            return Name ?? "";
        }
    }

	public class ColorDescription
	{
		[XmlAttribute("name")]
		public string Name;

		[XmlAttribute("htmlColor")]
		public string HtmlColorString;

		public override string ToString()
		{
			return string.Format("{0}", Name);
		}
	}
}
