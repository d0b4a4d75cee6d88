/*
 * Recolors a design-system image's items for light and dark color variants, lists the colors a
 * design system offers, and saves edited style and token sources. UpdateImageColor looks up items
 * by variant, falling back to items with no variant filter. It then removes the items it found
 * from the image's localizable part and adds recolored copies made by
 * ImageUtils.ChangeImageItemsColor. Save copies back only the sources marked dirty before saving
 * the design system.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Antlr4.Runtime;
using Antlr4.Runtime.Tree;

using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework;

using Genexus.Design.Grammars;

using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;

using Image = Jalnora.Genexus.Common.Objects.Image;

namespace LanviRa.Utils
{
    public partial class StyleObject
    {
        public partial class DesignSystemStyleObject : InternalStyleObject
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override bool UpdateImageColor(Image img, HtmlColorMap htmlColorMap, ThemeWebReference styleObjectReference)
            {
                var imageItems     = new List<ImageItem>();
                var darkImageItems = new List<ImageItem>();

                // The lookup ignores case, and this dictionary stays empty when no light/dark
                // variants are needed, so the first lookup then runs with an empty filter.
                var colorVariant = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

                if (htmlColorMap.NeedsLightDarkVariants)
                {
                    colorVariant[DesignSystemOptions.Definitions.ColorVariant.OptionName] = DesignSystemOptions.Definitions.ColorVariant.Light;
                }

                imageItems.AddRange(ImageUtils.GetImageItemsFor(img, styleObjectReference?.EntityKey, null, null, colorVariant));

                // The fallback applies only when a variant filter was used. With no variants, an
                // empty result skips the warning and the method returns true without changing
                // anything.
                if (imageItems.Count == 0 && colorVariant.Count > 0)
                {
                    imageItems.AddRange(ImageUtils.GetImageItemsFor(img, styleObjectReference?.EntityKey, null, null, null));

                    if (imageItems.Count == 0)
                    {
                        TALTALINOutput.Warning($"Could not find an imageItem in image '{img.Name}' for style '{styleObjectReference.GetFullQualifiedName(img.Model)}'");
                        // Nothing has been removed yet at this point, so returning false leaves
                        // the image exactly as it was.
                        return false;
                    }
                }

                // The light state is read even without variants, because its stored and selected
                // colors drive the recoloring of imageItems in every case.
                var thisColorVariantState = htmlColorMap.GetColorState(DesignSystemOptions.Definitions.ColorVariant.Light);

                var darkColorVariant = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
                    {
                        { DesignSystemOptions.Definitions.ColorVariant.OptionName, DesignSystemOptions.Definitions.ColorVariant.Dark }
                    };

                var darkColorVariantState = htmlColorMap.GetColorState(DesignSystemOptions.Definitions.ColorVariant.Dark);
                Color darkStoredColor = darkColorVariantState.StoredColor;

                if (htmlColorMap.NeedsLightDarkVariants)
                {
                    darkImageItems.AddRange(ImageUtils.GetImageItemsFor(img, styleObjectReference?.EntityKey, null, null, darkColorVariant));

                    if (darkImageItems.Count == 0)
                    {
                        darkImageItems.AddRange(ImageUtils.GetImageItemsFor(img, styleObjectReference?.EntityKey, null, null, null));
                        // Fallback items come from the unfiltered lookup rather than a
                        // dark-variant match, so the color to replace is the light state's stored
                        // color, not the dark one.
                        darkStoredColor = thisColorVariantState.StoredColor;
                    }
                }

                // Union and Distinct make an item returned by both lookups get removed once.
                // Removing before adding keeps the originals from staying beside their recolored
                // copies.
                foreach (var imageItem in imageItems.Union(darkImageItems).Distinct())
                {
                    img.LocalizableImagePart.Images.Remove(imageItem);
                }

                foreach (var changedImage in ImageUtils.ChangeImageItemsColor(imageItems, thisColorVariantState.StoredColor, thisColorVariantState.SelectedColor, img.Name, styleObjectReference, colorVariant, Model))
                {
                    img.LocalizableImagePart.Images.Add(changedImage);
                }

                // When the dark lookup fell back, these can be the same source items as the light
                // pass, recolored again under the dark variant dictionary so a separate dark copy
                // is produced.
                foreach (var changedImage in ImageUtils.ChangeImageItemsColor(darkImageItems, darkStoredColor, darkColorVariantState.SelectedColor, img.Name, styleObjectReference, darkColorVariant, Model))
                {
                    img.LocalizableImagePart.Images.Add(changedImage);
                }

                return true;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static IEnumerable<PreviewColor> GetAllColors(DesignSystem dsgnSys)
            {
                // A temporary style object is built only to read its AvailableColors for the given
                // design system.
                var dss = new DesignSystemStyleObject(dsgnSys);
                return dss.AvailableColors;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Save()
            {
                // Only dirty sources are assigned and flagged modified, so untouched parts are not
                // marked as changed.
                if (StylesSourceDirty)
                {
                    DesignSystem.DesignStyles.Source = StylesSource;
                    DesignSystem.DesignStyles.IsModified = true;
                }

                if (TokensSourceDirty)
                {
                    DesignSystem.DesignTokens.Source = TokensSource;
                    DesignSystem.DesignTokens.IsModified = true;
                }

                try
                {
                    DesignSystem.Save();
                }
                catch (ValidationException ex)
                {
                    // Validation failures are written to output and not rethrown, while other
                    // exception types still propagate to the caller.
                    TALTALINOutput.Error(ex);
                }
            }
        }
    }
}
