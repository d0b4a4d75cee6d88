/*
 * Lists the non-default style properties in a theme that are set to one of the theme's palette
 * colors, with the color name, the style and the property name. Each style of the theme is walked
 * depth first with a stack. When a style refers to a theme class, the class style of the same name
 * is pushed and walked as well. A set of class style keys shared across the whole walk lets each
 * class style contribute at most once, which also stops reference cycles. Results are produced
 * lazily as the caller enumerates.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Threading;
using Jalnora.Common.Properties;
using Jalnora.Common.Util;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Levels;
using Jalnora.Genexus.Common.Objects.Properties;
using Jalnora.Genexus.Common.Objects.Themes;
using Jalnora.Genexus.Common.Objects.Themes.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Levels;
using Jalnora.Genexus.Common.Parts.Model;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Convert = System.Convert;

namespace LanviRa.Utils.ThemesManagement
{
    public class Helpers
    {

        public static IEnumerable <(string ColorName, ThemeStyle UsedBy, string PropertyName)> GetColorReferences(Theme Theme)
        {
            KBModel Model = (Theme.Model as KBModel);
            // Declared outside the outer loop, so a class style already reached through another
            // style's reference is skipped when the outer loop comes to it, and the other way
            // round.
            HashSet<Jalnora.Udm.Framework.EntityKey> References_ES = new HashSet<Jalnora.Udm.Framework.EntityKey>();
            foreach (ThemeStyle ts in Theme.ThemeStyles.GetAllStyles())
            {
                Stack<ThemeStyle> ProcessingStack = new Stack<ThemeStyle>();
                ProcessingStack.Push(ts);

                while (ProcessingStack.Count > 0)
                {
                    ThemeStyle TS = ProcessingStack.Pop();
                    if (TS is GxClassThemeStyle)
                    {
                        if (References_ES.Contains(TS.Entity.Key))
                            continue;
                        References_ES.Add(TS.Entity.Key);
                    }

                    foreach (Jalnora.Udm.Framework.References.EntityReference r in KBObjectUtils.ThemeStyleReferences(Theme, TS))
                    {
                        if (r.To.Type == Jalnora.Genexus.Common.ObjClass.ThemeColor)
                        {
                            foreach (var prop in ((Jalnora.Common.Properties.PropertiesObject)TS).Properties)
                            {
                                // Only properties set explicitly on the style are considered.
                                if (prop.IsDefault)
                                    continue;
                                ColorType2 c = prop.Value as ColorType2;
                                // A property counts only if its color value points at the palette
                                // entry this reference names; for example, a reference to color id
                                // 7 matches only properties whose PaletteId is 7.
                                if (c == null || c.PaletteId != r.To.Id)
                                    continue;

                                // If the color can't be loaded from the model, nothing is yielded
                                // for it.
                                ThemeColor Color = (ThemeColor)Jalnora.Genexus.Common.Objects.ThemeColor.Get(Model, r.To.Id);
                                if (Color == null)
                                    continue;

                                // All three style kinds yield the same tuple, and a style of any
                                // other kind yields nothing here.
                                if (TS is GxClassThemeStyle)
                                {
                                    yield return (Color.Name, TS, prop.Name);
                                }
                                else if (TS is ClassThemeStyle)
                                {
                                    yield return (Color.Name, TS, prop.Name);
                                }
                                else if (TS is ElementThemeStyle)
                                {
                                    yield return (Color.Name, TS, prop.Name);
                                }
                            }
                        }
                        else if (r.To.Type == Jalnora.Genexus.Common.ObjClass.ThemeClass)
                        {
                            GxClassThemeStyle GXCTS_preload;
                            // A class reference is followed by loading the class and then finding
                            // the theme's class style with the same name. If either lookup fails,
                            // the reference is dropped.
                            ThemeClass C = (ThemeClass)Jalnora.Genexus.Common.Objects.ThemeClass.Get(Model, r.To.Id);
                            if (C != null)
                            {
                                GXCTS_preload = Theme.ThemeStyles.GetStyle(C.Name) as GxClassThemeStyle;
                                if (GXCTS_preload != null)
                                    ProcessingStack.Push(GXCTS_preload);
                            }
                        }
                    }
                }
            }
        }
    }
}
