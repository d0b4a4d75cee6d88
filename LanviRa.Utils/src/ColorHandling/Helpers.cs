/*
 * Converts color values to hex text. RgbToHex parses an rgb()/rgba() string, and ToHtml formats a
 * theme color value, using its name before its stored color. Both write #RRGGBB and add an alpha
 * byte only when the color is not fully opaque. ToHtml also shortens some grays, such as #333333,
 * to #333.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace LanviRa.Utils.ColorHandling {
    using System.Drawing;
    using Jalnora.Genexus.Common.Objects.Themes.CustomTypes;

    public static class Helpers {
        /// <summary>
        /// Converts the specified rgb(a) value to hex.
        /// </summary>
        /// <param name="value">The color specified as rgb(a).</param>
        /// <returns>
        /// An hex representation of the given color.
        /// </returns>
        public static string RgbToHex(string value) 
        {
            // The fourth capture group is the optional alpha component. The first three groups
            // accept any run of digits.
            var matches = Regex.Match(value, @"rgba?\(\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)\s*(?:,\s*(\d+(?:.\d+)?))?\s*\)", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
            if (matches.Success)
            {
                int r = int.Parse(matches.Groups[1].Value);
                int g = int.Parse(matches.Groups[2].Value);
                int b = int.Parse(matches.Groups[3].Value);
                double a = 1;

                // Group 4 is empty when no alpha was given, so a stays at 1 and the shorter
                // six-digit form is produced.
                if(!string.IsNullOrWhiteSpace(matches.Groups[4].Value))
                    a = double.Parse(matches.Groups[4].Value, CultureInfo.InvariantCulture);

                // Alpha is compared with a tolerance, not an exact 1. For example,
                // rgba(255,0,0,0.5) gives (int)(0.5*255) = 127, so the result is #FF00007F.
                if(Math.Abs(a - 1) < 0.0000001)
                    value = string.Format("#{0:X2}{1:X2}{2:X2}", r, g, b);
                else
                    value = string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", r, g, b, (int)(a * 255));
            }

            // Input that does not match the pattern is returned unchanged.
            return value;
        }
		
		public static string ToHtml(ColorType2 color)
		{
            // A non-null Name takes precedence over the stored Color value.
            var c = color.Name == null ? color.Color : Color.FromName(color.Name);

            if (c.A != 255)
                return "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2") + c.A.ToString("X2");
            
            // This applies only when all channels are equal and each byte repeats one hex digit.
            // For example, 0x33: 0x33>>4 = 3 and 0x33&0xF = 3, which gives "#333".
            if (c.R == c.G && c.R == c.B && (c.R >> 4) == (c.R & 0xF))
            {
                var v = c.R >> 4;
                var r = v.ToString("X1");
                return "#" + r + r + r;
            }
			
			return "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
		}
    }
}
