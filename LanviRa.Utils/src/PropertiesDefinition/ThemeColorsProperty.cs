/*
 * Stores a color-name-to-HTML map on a model as one string property and rebuilds it on read.
 * SetColors flattens the pairs and saves the model. GetColors splits that text back into a new
 * dictionary each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class ThemeColorsProperty : Property<string>
    {
        static ThemeColorsProperty instance = new ThemeColorsProperty();

        public static ThemeColorsProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)] get { return ThemeColorsProperty.instance; } [MethodImpl(MethodImplOptions.NoInlining)] private set { ThemeColorsProperty.instance = value; } }

        public static PropDefinition PropertyDefinition { [MethodImpl(MethodImplOptions.NoInlining)] get {
            return ThemeColorsProperty.instance.Definition;
        } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetColors(KBModel model, Dictionary<string, string> colors)
        {
            // Example: {"Primary":"#fff","Accent":"#000"} becomes "Primary|#fff;Accent|#000", in
            // the dictionary's enumeration order.
            ThemeColorsProperty.Instance.SetValue(model, string.Join(";", colors.Keys.Select(k => k + "|" + colors[k])));
            // Saving here persists the new value at once, so callers need no separate save.
            model.Save();

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<string, string> GetColors(KBModel model)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();
            string value = ThemeColorsProperty.Instance.GetValue(model);
            // A null, empty or whitespace value yields an empty dictionary.
            if (!string.IsNullOrWhiteSpace(value))
            {
                foreach (string colorWithHtml in value.Split(new char[] { ';' }))
                {
                    string[] colorWithHtmlParts = colorWithHtml.Split(new char[] { '|' });
                    // Segments without exactly one '|', such as an empty segment or a value
                    // containing '|', are skipped silently.
                    if (colorWithHtmlParts.Length == 2)
                    {
                        // Add throws ArgumentException if the stored text repeats a color name.
                        ret.Add(colorWithHtmlParts[0], colorWithHtmlParts[1]);
                    }
                }
            }

            return ret;
        }	
    }
}
