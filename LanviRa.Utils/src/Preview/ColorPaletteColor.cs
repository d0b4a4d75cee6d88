/*
 * Holds one palette color as three XML attribute strings (name, HTML color and alpha), which
 * ToString joins into a single label.
 */
using System.Xml.Serialization;
using System.Runtime.CompilerServices;


namespace LanviRa.Utils.Preview
{
    public class ColorPaletteColor
    {
        [XmlAttribute("colorName")]
        public string Name;
        [XmlAttribute("htmlColor")]
        public string HtmlColorString;
        [XmlAttribute("alpha")]
        public string Alpha;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetAlpha(byte alpha)
        {
            if (alpha != 255) //255 = FF => opaque
            {
                // Hex without padding: 128 gives "80" and 10 gives "A". At 255, Alpha keeps its
                // earlier value (null by default), so ToString then ends in a bare dash.
                this.Alpha = alpha.ToString("X");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return this.Name + ":" + this.HtmlColorString + "-" + this.Alpha;
        }
    }
}
