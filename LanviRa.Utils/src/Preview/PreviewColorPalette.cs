/*
 * Holds a named palette whose colors are kept in ascending Name order, filled from a ColorPalette
 * by Load. Load turns each source color into a ColorPaletteColor with an HTML color string and
 * alpha, then places it through AddColor. Two palettes are equal when their names match.
 */
using Jalnora.Genexus.Common.Objects;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace LanviRa.Utils.Preview
{
    public class PreviewColorPalette
    {
        [XmlAttribute("name")]
        public string Name;
        [XmlArray("colors")]
        [XmlArrayItem("color")]
        public List<ColorPaletteColor> Colors;

        public void AddColor(ColorPaletteColor color)
        {
            // Colors must not be null; the constructor sets it. Equal names are kept, not merged:
            // the new color goes after every entry that compares less or equal, so adding B to [A,
            // B] gives [A, B, new B].
            int i = 0;
            while (i < Colors.Count)
            {
                // string.Compare with no options uses the current culture's ordering.
                if (string.Compare(Colors[i].Name, color.Name) <= 0)
                {
                    i = checked(i + 1);
                    continue;
                }
                Colors.Insert(i, color);
                return;
            }
            Colors.Add(color);
        }

        public ColorPaletteColor GetColor(string colorName)
        {
            // Uses exact ordinal equality and returns null when no color has that name.
            return Colors.FirstOrDefault((ColorPaletteColor x) => x.Name == colorName);
        }

        public void Load(ColorPalette colorPalette)
        {
            ColorPaletteColor colorPaletteColor = default;
            System.Drawing.Color color = default;
            foreach (Jalnora.Genexus.Common.Objects.Themes.PaletteColor paletteColor in colorPalette.ThemeColors.PaletteColors)
            {
                colorPaletteColor = new ColorPaletteColor
                {
                    Name = (string)paletteColor.Name
                };
                color = paletteColor.Color.Color;
                if (!color.IsEmpty)
                {
                    colorPaletteColor.HtmlColorString = paletteColor.Color.ToString();
                }
                else
                {
                    // An empty source color falls back to white, but its alpha is still applied
                    // below.
                    colorPaletteColor.HtmlColorString = "#FFF";
                }
                colorPaletteColor.SetAlpha(paletteColor.Color.Alpha);
                AddColor(colorPaletteColor);
            }
        }

        public override bool Equals(object obj)
        {
            return obj is PreviewColorPalette && ((PreviewColorPalette)obj).Name == Name;
        }

        public override int GetHashCode()
        {
            // A null name hashes to 0, matching Equals, which treats two null names as equal.
            string name = Name;
            if (name == null)
            {
                return 0;
            }
            return name.GetHashCode();
        }

        public PreviewColorPalette()
        {
            Colors = new List<ColorPaletteColor>();
        }
    }
}
