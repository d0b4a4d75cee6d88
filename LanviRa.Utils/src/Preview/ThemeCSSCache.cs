/*
 * Builds CSS text for Theme and DesignSystem objects and caches it per object key. It regenerates
 * only when the object's version, or a theme's color palette version, differs from the one
 * recorded at the last generation. GetCSS is the synchronized entry point: NeedsToBeGenerated
 * compares versions and GetStyleCSS produces the text. Image references are then rewritten to
 * point at files that GetImageSource writes into the temp folder, and @font-face blocks are
 * stripped. GetCSSAsync runs the same GetCSS on a background Threading worker and blocks, polling
 * a shared flag, until the worker reports completion.
 */
using System;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework;
using System.Collections.Generic;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Framework.Resources;
using Jalnora.Genexus.Common.Commands;
using Jalnora.Architecture.UI.Framework.Actions;
using Jalnora.Architecture.UI.Framework.Composition;
using Jalnora.Architecture.UI.Framework.SearchTypes;
using Jalnora.Common.Framework.Commands;
using Genexus.Common.Assist.Palette.Settings;
using Jalnora.Common.Framework.Settings;
using Jalnora.Common.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.Architecture.UI.Framework.Wizard;
using Jalnora.Common.Framework.Selection;
using System.Runtime.CompilerServices;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Resources;
using System.Text.RegularExpressions;
using System.IO;
using System.Threading;

namespace LanviRa.Utils.Preview
{
    public static class ThemeCSSCache
    {
        /// <summary>
        /// Holds entries for both object keys and palette keys, each mapped to the VersionId seen
        /// when CSS was last generated.
        /// </summary>
        private static readonly Dictionary<EntityKey, int> lastVersionUsed = new Dictionary<EntityKey, int>();

        /// <summary>
        /// Holds the last CSS per object key; GetCSS stores an entry before it reads one, so the
        /// read after generation always finds it.
        /// </summary>
        private static readonly Dictionary<EntityKey, string> lastGeneratedCSS = new Dictionary<EntityKey, string>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCSSAsync(KBObject kbObject)
        {
            ColorPalette colorPalette;
            // Checking the cache here lets an up-to-date object be served straight from the
            // dictionary without starting a worker; the palette out value is not used in this
            // method.
            if(NeedsToBeGenerated(kbObject, out colorPalette))
            {
                GetCssAsync cssAsync = new GetCssAsync();
                cssAsync.FeedbackDialogText = "Generating CSS file for " + kbObject.QualifiedNameString + " ...";
                // The flag is set before Enqueue so that the completion handler, which clears it,
                // runs after it has been set.
                running = true;
                cssAsync.WorkComplete += (Threading t, object[] result) => { running = false; };
                cssAsync.Enqueue(kbObject);
                // Polls every 250 ms until WorkComplete clears the flag, then reads the value the
                // worker stored.
                while (running) { Thread.Sleep(250); }
                return cssAsync.Result;
            }
            // Reached only when NeedsToBeGenerated returned false, which requires an existing
            // entry for this key.
            return lastGeneratedCSS[kbObject.Key];
        }

        class GetCssAsync : Jalnora.Common.Framework.Services.Threading
        {
            private string _result = null;
            public string Result { get { return _result; } private set { _result = value; } }
            public override bool Task(params object[] parameters)
            {
                // parameters[0] is the object passed to Enqueue; going through GetCSS updates the
                // cache under the same lock as direct callers.
                Result = ThemeCSSCache.GetCSS(parameters[0] as KBObject);
                return true;
            }
        }

        private static bool running = false;

        /// <summary>
        /// Synchronized locks the whole method, so the two dictionaries are checked and written by
        /// one caller at a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
        public static string GetCSS(KBObject kbObject)
        {
            ColorPalette colorPalette;
            if (NeedsToBeGenerated(kbObject, out colorPalette))
            {
                lastGeneratedCSS[kbObject.Key] = GetStyleCSS(kbObject);
                // The version is recorded only after generation succeeds; if GetStyleCSS throws,
                // nothing is stored and the next call generates again.
                lastVersionUsed[kbObject.Key] = kbObject.VersionId;
                if (colorPalette != null)
                {
                    // Recording the palette version lets a later palette edit force regeneration
                    // even when the theme's own version is unchanged.
                    lastVersionUsed[colorPalette.Key] = colorPalette.VersionId;
                }
            }
            return lastGeneratedCSS[kbObject.Key];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool NeedsToBeGenerated(object kbObject, out ColorPalette colorPalette)
        {
            // Stays false for non-themes and for themes without a palette, leaving the decision to
            // the object's own version.
            bool paletteChanged = false;
            Theme theme = kbObject as Theme;
            if (theme != null)
            {
                colorPalette = theme.ColorPalette;
                if (colorPalette != null)
                {
                    // A palette never seen counts as changed, so the first call for a theme with a
                    // palette always regenerates.
                    paletteChanged = lastVersionUsed.ContainsKey(colorPalette.Key) ? (lastVersionUsed[colorPalette.Key] != colorPalette.VersionId) : true;
                }
            }
            else
            {
                colorPalette = null;
            }
            if (paletteChanged)
                return true;

            Entity entity = (Entity)kbObject;
            // The cast requires the argument to be an Entity; a missing entry in either dictionary
            // forces generation.
            if (!lastVersionUsed.ContainsKey(entity.Key) || !lastGeneratedCSS.ContainsKey(entity.Key))
                return true;
            // Example: stored version 3 and current VersionId 4 gives true; equal versions give
            // false.
            return lastVersionUsed[entity.Key] != entity.VersionId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetStyleCSS(KBObject style)
        {
            if (style is Theme)
            {
                return UpdateThemeStyleCss(((Theme)style).Parts.Get<ThemeStylesPart>().GetCssSource(), style);
            }
            if (style is DesignSystem)
            {
                return UpdateDesignSystemStyleCss(((DesignSystem) style).GenerateCss(), style);
            }

            // Any other object kind yields empty CSS, which GetCSS still caches under its key.
            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string UpdateThemeStyleCss(Object css, Object style)
        {
            string cssText = (string) css;
            if(cssText == null)
            {
                return String.Empty;
            }
            // For "background-image: url(logo.png)" the group imageName is "logo"; the greedy (.*)
            // extends the match to the last ")" on that line.
            var matches = backgroundImage.Matches(cssText);
            foreach (Match match in matches)
            {
                //I split the match since I need the image name in order to find it
                string imageName = match.Groups["imageName"].Value;
                // The image is looked up by name in the style's model; an unknown name leaves that
                // declaration as it was.
                Image image = Image.Get(((KBObject)style).Model, imageName);
                if (image == null)
                    continue;

                string imagePath = GetImageSource(image, style);

                // Replace swaps every occurrence of the matched text, building a file URL with
                // forward slashes.
                cssText = cssText.Replace(match.Value, "background-image: url('file:///" + imagePath.Replace("\\", "/") + "')");
            }
            return RemoveFontReferences(cssText);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string RemoveFontReferences(object styleCSS)
        {
            // Deletes each @font-face block, ignoring case, from its opening brace up to the first
            // closing brace.
            return Regex.Replace((string)styleCSS, @"@font-face\s+{[^}]+}", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string UpdateDesignSystemStyleCss(Object css, Object style)
        {
            string cssText = (string) css;
            if(css == null)
            {
                return String.Empty;
            }
            // For "--GX-Image_logo: url(img/logo.png)" the groups are ImageName "logo" and
            // pathName "img/logo.png".
            var matches = backgroundImageDS.Matches(cssText);
            foreach (Match match in matches)
            {
                //I split the match since I need the image name in order to find it
                string imageName = match.Groups["ImageName"].Value;
                Image image = Image.Get(((KBObject)style).Model, imageName);
                if (image == null)
                    continue;
                string replacementText = "url(file://" + GetImageSource(image, style).Replace("\\", "/") + ")";
                // Only the url(...) portion inside the match is swapped, so the custom property
                // name stays intact.
                string replacement = match.Value.Replace("url(" + match.Groups["pathName"].Value + ")", replacementText);
                cssText = cssText.Replace(match.Value, replacement);
            }
            return RemoveFontReferences(cssText);
        }

        private static readonly Regex backgroundImage = new Regex(@"background-image:\s*url\((?<imageName>[A-Za-z0-9_]*)\.(.*)\)");
        private static readonly Regex backgroundImageDS = new Regex(@"--GX-Image_(?<ImageName>[A-Za-z0-9_]*)\s*:\s*url\((?<pathName>[A-Za-z0-9.\/_]*)\)");

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static String GetImageSource(object image, object style)
        {
            if (style == null)
                throw new Exception("Style cannot be null");

            if (image == null)
                throw new Exception("Image cannot be null");

            Image imageObject = (Image)image;
            KBObject styleObject = (KBObject)style;

            // Resolves the image variant tied to this style's key.
            ImageItem ii = KBObjectUtils.GetImageItem(imageObject, styleObject.Key, null, null);

            if (ii == null)
            {
                // Each missing piece along the chain is logged to the event viewer with the image
                // and style names, and an empty path is returned.
                ErrorHandler.ErrorToEventViewer("Image item is null. Image name = " + imageObject.Name + " - Theme: " + styleObject.Name + " - Image count: " + imageObject.LocalizableImagePart.Images.Count, imageObject.Model);
                return String.Empty;
            }

            if (ii.Image == null)
            {
                ErrorHandler.ErrorToEventViewer("Image item image is null. Image name = " + imageObject.Name + " - Theme: " + styleObject.Name, imageObject.Model);
                return String.Empty;
            }

            var imageName = ii.Image.Name;

            if (imageName == null)
            {
                ErrorHandler.ErrorToEventViewer("Item image name is null. Image name = " + imageObject.Name + " - Theme: " + styleObject.Name, imageObject.Model);
                return String.Empty;
            }

            // Prefixing with the style's qualified name keeps the same image separate per style,
            // e.g. style "Main" and image name "logo" give "Main_logo" in the temp folder.
            String imagePath = Path.Combine(Path.GetTempPath(), styleObject.QualifiedNameString + "_" + imageName);

            // The file is written on every call, replacing any earlier file at the same path.
            ii.Image.SaveToFile(imagePath);

            return imagePath;
        }
    }
}
