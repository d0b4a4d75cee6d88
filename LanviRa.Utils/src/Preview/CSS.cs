/*
 * Reads and edits stylesheet text, finding rule bodies by one class or element selector and
 * declarations by property or custom-property name. A hand-written character state machine finds
 * each rule body and its offset. Regular expressions then find a declaration inside that body, and
 * values are changed by splicing the text at those offsets. Instance lookups and edits use a
 * cached copy with every @media block cut out, so returned offsets point into that copy and each
 * edit method other than SetContent stores a result without the media blocks. A separate method
 * appends PNG data-URI overrides for image variables resolved through the knowledge base model.
 */
using DesignSystemOptions.Definitions;
using DesignSystemOptions.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using LanviRa.PackageExtensions;
using LanviRa.Utils.DesignSystemCfg;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using System.IO;
using Jalnora.Common;
using System.Drawing;
using System.Drawing.Imaging;
using LanviRa.Helpers.WebTools;


namespace LanviRa.Utils.Preview
{
    /// <summary>
    /// Instances hold the text. The static methods take the text as a parameter and return new
    /// strings without changing any instance.
    /// </summary>
    public class CSS
    {
        /// <summary>
        /// States of the scanner in FindCssSelector. Transitions that must reset the mask position
        /// or save a return state go through SetState.
        /// </summary>
        private const int STATE_SEARCHING = 0;
        private const int STATE_SELECTOR_MATCHED = 1;
        private const int STATE_SKIP_SELECTOR = 2;
        private const int STATE_DEFINITION = 3;
        private const int STATE_SELECTOR_LIST = 4;
        private const int STATE_COMMENT_START = 5;
        private const int STATE_COMMENT = 6;
        private const int STATE_COMMENT_END = 7;

        private string m_content;
        private string m_contentNoMedia;
        public CSS(string css)
        {
            m_content = css;
        }
        public string Content
        {
            get { return m_content; }
            // Each assignment marks the object dirty and drops the cached media-free copy, so
            // ContentNoMedia is rebuilt from the new text. The constructor writes the field
            // directly, so a new instance starts not dirty.
            private set { Dirty = true; m_content = value; m_contentNoMedia = null; }
        }
        /// <summary>
        /// Set only through the Content setter, which SetContent and both instance edit methods
        /// use. Nothing here clears it.
        /// </summary>
        public bool Dirty { get; private set; }
        public CSS Clone()
        {
            return new CSS(this.Content);
        }
        /// <summary>
        /// The setter stores a value without touching Content or Dirty, and that value lasts until
        /// the next Content assignment clears it.
        /// </summary>
        public string ContentNoMedia
        {
            get
            {
                if (m_contentNoMedia == null)
                {
                    m_contentNoMedia = RemoveMediaRules(Content);
                }
                return m_contentNoMedia;
            }
            set
            {
                m_contentNoMedia = value;
            }
        }
        public string RemoveMediaRules(string css)
        {
            StringBuilder contentBuilder = new StringBuilder();

            int chunkStart = 0;
            int chunkLength = 0;

            int mediaIndex = css.IndexOf("@media", StringComparison.InvariantCultureIgnoreCase);

            while (mediaIndex >= 0)
            {
                chunkLength = mediaIndex - chunkStart;
                contentBuilder.Append(css, chunkStart, chunkLength);

                // Resumes after the closing brace, so nested rules inside the block are skipped
                // along with it.
                chunkStart = FindMatchingBrace(css, mediaIndex + "@media".Length);
                mediaIndex = css.IndexOf("@media", chunkStart, StringComparison.InvariantCultureIgnoreCase);
            }

            // Finished. Concat remainder
            chunkLength = css.Length - chunkStart;

            // chunkStart can equal css.Length here, which gives a zero-length append.
            contentBuilder.Append(css, chunkStart, chunkLength);

            return contentBuilder.ToString();
        }
        public int FindMatchingBrace(string input, int start) =>
            FindMatchingBrace(input, start, 0);


        /// <summary>
        /// Returns the index just past the '}' that brings the running count, which starts at
        /// openBracesCount, back to zero. Example: scanning " x{a{b}}c" from 0 counts 1, 2, 1, 0
        /// and returns the index of 'c'. A '}' seen before any '{' pushes the count below zero, so
        /// it does not end the scan.
        /// </summary>
        public int FindMatchingBrace(string input, int start, int openBracesCount)
        {
            for (int i = start; i < input.Length; i++)
            {
                var ch = input[i];
                
                switch (ch)
                {
                    case '{':
                        openBracesCount++;
                        continue;
                    case '}':
                        openBracesCount--;
                        break;
                    default:
                        continue;
                }

                if (openBracesCount == 0)
                {
                    return i + 1;
                }
            }

            // No balancing brace was found, so the rest of the input counts as consumed.
            return input.Length;
        }
        /// <summary>
        /// Reads the media-free copy, so offset and length point into ContentNoMedia, not Content.
        /// With no match, the tuple default gives null, 0 and 0. Because GetClass reverses the
        /// rules, the value comes from the last matching rule in the text.
        /// </summary>
        public string GetClassPropertyValue(CssSelectorTypes selectorType, string selectorId, CfgProperty property, out int offset, out int length)
        {
            (string value, int offset, int length) result = this.GetClassPropertyValues(this.ContentNoMedia, selectorType, selectorId, property).FirstOrDefault();

            length = result.length;
            offset = result.offset;

            return result.value;
        }
        /// <summary>
        /// Buffers the matching rule bodies with their start offsets. Reversing by default puts the
        /// rule that appears last first, and callers take that one with FirstOrDefault.
        /// </summary>
        public static IEnumerable<(string css, int offset)> GetClass(string css, CssSelectorTypes selectorType, string selectorId, bool reverse = true)
        {
            var rules = new List<(string css, int offset)>(FindCssSelector(selectorId, selectorType, css));

            if (reverse && rules.Count > 1)
            {
                rules.Reverse();
            }

            return rules;
        }
        /// <summary>
        /// Scans once, lowercasing each character, and yields every rule body whose selector, or
        /// one entry of its selector list, is exactly the mask. Only whitespace, a comment, ',' or
        /// '{' may follow the mask. So "a, .foo {" matches, but ".foo:hover", ".foobar" and ".foo
        /// .bar" do not. A body ends at its first '}', so nested braces are not tracked.
        /// </summary>
        private static IEnumerable<(string css, int offset)> FindCssSelector(string className, CssSelectorTypes type, string CSS)
        {
            string compareMask;

            if (type == CssSelectorTypes.Class)
            {
                compareMask = "." + className.ToLowerInvariant();
            }
            else if (type == CssSelectorTypes.Element)
            {
                compareMask = className.ToLowerInvariant();
            }
            else
            {
                // Other selector types have no mask, so the sequence is empty.
                yield break;
            }

            FindClassState status = default(FindClassState);
            status.comparePosition = 0;
            // Reading the first mask character needs a non-empty mask, so an empty element name
            // throws here once enumeration starts.
            status.classChar = compareMask[status.comparePosition];
            status.definitionStart = 0;
            status.pState = -1;
            status.state = STATE_SEARCHING;

            for (int i = 0; i < CSS.Length; i++)
            {
                char ch = char.ToLowerInvariant(CSS[i]);

                switch (status.state)
                {
                    case STATE_SEARCHING:
                        // A character equal to the next expected mask character advances the
                        // match. A complete match moves on to checking what follows the selector.
                        if (ch == status.classChar)
                        {
                            status.comparePosition++;
                            if (status.comparePosition >= compareMask.Length)
                                status.state = SetState(STATE_SELECTOR_MATCHED, compareMask, ref status);
                            else
                                status.classChar = compareMask[status.comparePosition];
                        }
                        else if (ch == '/')
                        {
                            status.state = SetState(STATE_COMMENT_START, compareMask, ref status);
                        }
                        else if (char.IsWhiteSpace(ch))
                        {
                            // Whitespace after a partial match, as in ".fo bar", restarts the
                            // mask. Whitespace before any match is ignored, so rules may be
                            // separated by newlines.
                            if (status.comparePosition != 0)
                                status.state = SetState(STATE_SEARCHING, compareMask, ref status);
                        }
                        else
                        {
                            // This selector cannot be the mask. comparePosition is left as it is,
                            // because every way back to searching goes through SetState, which
                            // resets it.
                            status.state = STATE_SKIP_SELECTOR;
                        }
                        break;

                    case STATE_SELECTOR_MATCHED:
                        // After the full mask, only whitespace and comments may come before ',' or
                        // '{'. Any other character, such as ':' in ".foo:hover", is consumed and
                        // the scan drops back to searching.
                        if (ch == ',')
                        {
                            status.state = STATE_SELECTOR_LIST;
                        }
                        else if (ch == '{')
                        {
                            status.state = STATE_DEFINITION;
                            status.definitionStart = i + 1;
                        }
                        else if (ch == '/')
                        {
                            status.state = SetState(STATE_COMMENT_START, compareMask, ref status);
                        }
                        else if (!char.IsWhiteSpace(ch))
                        {
                            status.state = SetState(STATE_SEARCHING, compareMask, ref status);
                        }
                        break;

                    case STATE_SKIP_SELECTOR:
                        // Skipping ends at the next ',' (another selector in the list) or '}' (end
                        // of a rule), and then matching starts again.
                        if (ch == ',' || ch == '}')
                            status.state = SetState(STATE_SEARCHING, compareMask, ref status);
                        else if (ch == '/')
                            status.state = SetState(STATE_COMMENT_START, compareMask, ref status);
                        break;

                    case STATE_DEFINITION:
                        if (ch == '}')
                        {
                            // The body excludes both braces. Its offset is the index after '{',
                            // which callers add to match indexes to get positions in the whole
                            // text.
                            yield return (CSS.Substring(status.definitionStart, i - status.definitionStart), status.definitionStart);

                            status.state = SetState(STATE_SEARCHING, compareMask, ref status);
                        }
                        break;

                    case STATE_SELECTOR_LIST:
                        // The match already counts, so the remaining selectors in the list are
                        // ignored until the body opens.
                        if (ch == '{')
                        {
                            status.state = STATE_DEFINITION;
                            status.definitionStart = i + 1;
                        }
                        break;

                    case STATE_COMMENT_START:
                        // A '/' not followed by '*' returns to searching, not to the saved state.
                        if (ch == '*')
                            status.state = STATE_COMMENT;
                        else
                            status.state = SetState(STATE_SEARCHING, compareMask, ref status);
                        break;

                    case STATE_COMMENT:
                        if (ch == '*')
                            status.state = STATE_COMMENT_END;
                        break;

                    case STATE_COMMENT_END:
                        // Closing the comment restores the state saved when it opened, and
                        // SetState resets the mask if that state is searching or matched.
                        if (ch == '/')
                            status.state = SetState(status.pState, compareMask, ref status);
                        else
                            status.state = STATE_COMMENT;
                        break;
                }
            }
        }

        /// <summary>
        /// Runs before the caller assigns its return value, so status.state still holds the old
        /// state when it is saved as pState. Entering searching or matched resets the mask to its
        /// first character.
        /// </summary>
        private static int SetState(int newState, string cssClass, ref FindClassState status)
        {
            if (newState == STATE_SEARCHING || newState == STATE_SELECTOR_MATCHED)
            {
                status.comparePosition = 0;
                status.classChar = cssClass[status.comparePosition];
            }
            else if (newState == STATE_COMMENT_START)
            {
                status.pState = status.state;
            }

            return newState;
        }

        /// <summary>
        /// The prefix requires the start of the text or a character that is neither a word
        /// character nor '-', so "color" is not found inside "background-color". Group 1 lazily
        /// takes the value up to the first ';' or the end of the text. It cannot span a line break,
        /// because '.' does not match a newline here.
        /// </summary>
        public static string GetPropertyRegex(string propertyName) => "(?:^|[^\\w-])" + Regex.Escape(propertyName) + "\\s*:\\s*(.*?)(;|$)";

        /// <summary>
        /// Same as GetPropertyRegex, but group 1 holds only the text between the double quotes, so
        /// the quotes fall outside the reported offset and length.
        /// </summary>
        public static string GetQuotedPropertyRegex(string propertyName) => "(?:^|[^\\w-])" + Regex.Escape(propertyName) + "\\s*:\\s*\"(.*?)\"(;|$)";

        /// <summary>
        /// Find value of a css property in a css selector (class definition)
        /// </summary>
        /// <returns>offset and length of the text match</returns>
        public static IEnumerable<(string value, int offset, int length)> GetClassPropertyValues(string css, CssSelectorTypes selectorType, string selectorId, CfgProperty property)
        {
            // GetClass yields the last rule in the text first, so the first value produced comes
            // from that rule.
            foreach (var match in CSS.GetClass(css, selectorType, selectorId))
            {
                var valueMatch = CSS.GetProperty(match.css, property);

                if (!valueMatch.Success)
                    continue;

                string value = Strings.RemoveUselessSpaces(valueMatch.Groups[1].Value);
                // Group indexes are relative to the rule body, and adding the body offset gives a
                // position in css. length is the raw capture length, which can differ from the
                // cleaned value returned beside it.
                int offset = valueMatch.Groups[1].Index + match.offset;
                int length = valueMatch.Groups[1].Length;

                yield return (value, offset, length);
            }
        }

        /// <summary>
        /// Quotes uses only the quoted pattern. QuotesOptional tries the quoted pattern and falls
        /// back to the plain one. Any other option uses the plain pattern. All matching ignores
        /// case.
        /// </summary>
        public static Match GetProperty(string properties, CfgProperty property)
        {
            Match valueMatch;

            switch (property.ValueIsDelimited)
            {
                case CfgProperty.DelimitOptions.Quotes:
                    valueMatch = Regex.Match(properties, CSS.GetQuotedPropertyRegex(property.CssPropertyName), RegexOptions.IgnoreCase);
                    break;
                case CfgProperty.DelimitOptions.QuotesOptional:
                    valueMatch = Regex.Match(properties, CSS.GetQuotedPropertyRegex(property.CssPropertyName), RegexOptions.IgnoreCase);
                    if (!valueMatch.Success)
                    {
                        valueMatch = Regex.Match(properties, CSS.GetPropertyRegex(property.CssPropertyName), RegexOptions.IgnoreCase);
                    }
                    break;
                default:
                    valueMatch = Regex.Match(properties, CSS.GetPropertyRegex(property.CssPropertyName), RegexOptions.IgnoreCase);
                    break;
            }

            return valueMatch;
        }

        /// <summary>
        /// Replaces length characters at offset with value. A length of 0 inserts instead.
        /// </summary>
        private static string SetClassPropertyValue(string css, string value, int offset, int length) =>
            new StringBuilder()
                .Append(css.Substring(0, offset))
                .Append(value)
                .Append(css.Substring(offset + length))
                .ToString();

        public void SetElementValue(CssSelectorTypes selectorType, string selectorId, string variableId, CfgProperty property, string value)
        {
            Content = CSS.SetElementValue(this.ContentNoMedia, selectorType, selectorId, variableId, property, value);
        }

        public static string SetElementValue(string css, CssSelectorTypes selectorType, string selectorId, string variableId, CfgProperty property, string value)
        {
            string actualValue;

            // Both quoted kinds always get wrapping double quotes. Arial becomes "Arial", and an
            // empty value becomes "" (two characters), so such values never count as blank below.
            switch (property.ValueIsDelimited)
            {
                case CfgProperty.DelimitOptions.Quotes:
                case CfgProperty.DelimitOptions.QuotesOptional:
                    actualValue = $"\"{value}\"";
                    break;
                default:
                    actualValue = value;
                    break;
            };

            // A property bound to a CSS variable changes every declaration of that variable
            // instead of a rule.
            if (property.IsCssVariable(variableId))
            {
                return CSS.SetVariableValue(css, property.CssVariableName(variableId), actualValue);
            }

            StringBuilder builder = new StringBuilder();

            (string css, int offset) cssSelector = GetClass(css, selectorType, selectorId).FirstOrDefault();

            // The tuple default (null, 0) means no rule matched. A matched body is never null,
            // even when it is empty.
            if (cssSelector.Equals(default((string css, int offset))))
            {
                builder.Append(css);

                // Element writes the name as it is and Class adds a leading '.'. Other types never
                // match in GetClass, so they always land here and are written without a dot. The
                // new rule is appended even when the value is blank.
                if (selectorType != CssSelectorTypes.Class)
                {
                    builder.AppendLine($"{selectorId}{Environment.NewLine}\t{{{property.CssPropertyName}:{actualValue};}}{Environment.NewLine}");
                }
                else
                {
                    builder.AppendLine($".{selectorId}{Environment.NewLine}\t{{{property.CssPropertyName}:{actualValue};}}{Environment.NewLine}");
                }

                return builder.ToString();
            }

            
            // The plain pattern is used whatever the delimiting option, so an existing quoted
            // value is matched together with its quotes.
            var propMatch = Regex.Match(cssSelector.css, CSS.GetPropertyRegex(property.CssPropertyName), RegexOptions.IgnoreCase);

            if (propMatch.Success)
            {
                // A blank value removes the whole match. That includes the one separating
                // character the pattern consumes before the name, and the closing ';'.
                if (string.IsNullOrWhiteSpace(actualValue))
                {
                    return CSS.SetClassPropertyValue(css, string.Empty, cssSelector.offset + propMatch.Groups[0].Index, propMatch.Groups[0].Length);
                }

                // Only group 1 is replaced, keeping the name, colon and terminator. Its index is
                // shifted from the body into the whole text.
                return CSS.SetClassPropertyValue(css, actualValue, cssSelector.offset + propMatch.Groups[1].Index, propMatch.Groups[1].Length);
            }
            else if (!string.IsNullOrWhiteSpace(actualValue))
            {
                // A missing property is inserted at offset plus body length, which is the position
                // of the rule's closing '}'.
                builder.AppendLine($"\t{property.CssPropertyName}:{actualValue};");

                return CSS.SetClassPropertyValue(css, builder.ToString(), cssSelector.offset + cssSelector.css.Length, 0);
            }

            // The value is blank and the property is absent, so there is nothing to remove.
            return css;
        }

        public string GetVariableValue(string variableName, out int offset, out int length) => GetVariableValue(ContentNoMedia, variableName, out offset, out length);

        /// <summary>
        /// Returns the first declaration of --variableName anywhere in css. Singleline lets the
        /// value span lines up to the first ';'. variableName goes into the pattern as regex text,
        /// not escaped.
        /// </summary>
        public static string GetVariableValue(string css, string variableName, out int offset, out int length)
        {
            var matches = Regex.Match(css, $"--{variableName}\\s*:\\s*(.*?);", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline);

            if (matches.Success)
            {
                offset = matches.Groups[1].Index;
                length = matches.Groups[1].Length;

                return matches.Groups[1].Value;
            }
            // Not found: null with zero offset and length.
            offset = length = 0;
            return null;
        }

        /// <summary>
        /// Yields every declaration of the variable in text order, with offsets into css, using the
        /// same pattern as GetVariableValue.
        /// </summary>
        public static IEnumerable<(int offset, int length, string value)> GetVariables(string css, string variableName)
        {
            foreach (Match match in Regex.Matches(css, $"--{variableName}\\s*:\\s*(.*?);", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline))
            {
                yield return (match.Groups[1].Index, match.Groups[1].Length, match.Groups[1].Value);
            }
        }

        /// <summary>
        /// The only public way to replace the whole text. It marks the object dirty and clears the
        /// media-free cache.
        /// </summary>
        public void SetContent(string content) => Content = content;

        public void SetVariableValue(string variableName, string value) => Content = CSS.SetVariableValue(ContentNoMedia, variableName, value);
        
        public static string SetVariableValue(string css, string variableName, string value)
        {
            // Reverse buffers every match of the original text, and splicing from the last match
            // backwards keeps earlier offsets valid. Example: two 3-character matches at 10 and 40
            // replaced by a 7-character value. Doing 10 first would move the second match to 44,
            // while doing 40 first leaves 10 untouched.
            foreach (var match in CSS.GetVariables(css, variableName).Reverse())
            {
                StringBuilder result = new StringBuilder();

                result.Append(css.Substring(0, match.offset));
                result.Append(value);
                result.Append(css.Substring(match.offset + match.length));

                css = result.ToString();
            }

            return css;
        }


        /// <summary>
        /// Appends to the content a block that redefines the image variables with the Base64 string of the image.
        /// <para> Image variables: --GX-Image_[imageName] : url("imageFile") </para>
        /// </summary>
        /// <param name="model">Kbmodel of the GeneXus knowledge base</param>
        /// <param name="themeKey">Key of the theme used to resolve the images</param>
        internal string GetContentWithExpandedImages(KBModel model, EntityKey themeKey)
        {
            StringBuilder imageVars = new StringBuilder();

            imageVars.Append(Content);

            // Opens one extra rule placed after the original text. For equal specificity, its
            // later declarations override earlier ones.
            imageVars.Append($":root, [gx-data-{DesignSystemOptions.Definitions.ColorVariant.OptionName}=\"{DesignSystemOptions.Definitions.ColorVariant.Light}\"] {{");

            string imageName = "imageName";
            string imageFile = "imageFile";

            // Matches only declarations with whitespace on both sides of the colon:
            // "--GX-Image_logo : url(a.png);" matches, "--GX-Image_logo: url(a.png);" does not.
            // The complete group keeps the name with its trailing whitespace so it can be
            // redeclared as written. Matching runs on Content, so declarations inside @media rules
            // are included.
            MatchCollection matches = Regex.Matches(Content, @"(?<complete>--GX-Image_(?<" + imageName + @">[a-z0-9_]+?)\s+):\s+url\((?<" + imageFile + @">.*?)\);", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            
            foreach (Match match in matches)
            {
                try
                {
                    string name = match.Groups[imageName].Value;

                    Jalnora.Genexus.Common.Objects.Image gxImage = Jalnora.Genexus.Common.Objects.Image.Get(model, name);

                    // An image not found in the model keeps its original url.
                    if (gxImage == null)
                    {
                        continue;
                    }

                    var imageItem = (Jalnora.Genexus.Common.ImageItem)KBObjectUtils.GetImageItem(gxImage, themeKey, null, null);

                    using (Bitmap bitmap = new Bitmap(imageItem.Image.Data.GetStream()))
                    {
                        if (bitmap == null)
                        {
                            continue;
                        }

                        using (MemoryStream mStream = new MemoryStream())
                        {
                            // Whatever format Bitmap read, the image is re-encoded as PNG to match
                            // the data URI's media type.
                            bitmap.Save(mStream, System.Drawing.Imaging.ImageFormat.Png);
                            imageVars.Append($"{match.Groups["complete"].Value}: url(data:image/png;base64,{Convert.ToBase64String(mStream.ToArray())});");
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure on one image is logged, that image keeps its original declaration,
                    // and the rest are still processed.
                    ErrorHandler.ExceptionToAllLogs(e, model);
                }
            }

            // Closed even when nothing matched, which leaves an empty rule.
            imageVars.Append("}");

            return imageVars.ToString();
        }

        /// <summary>
        /// Mutable scanner state, passed by ref to SetState so its changes persist in
        /// FindCssSelector.
        /// </summary>
        private struct FindClassState
        {
            public int state;
            /// <summary>
            /// State to restore when a comment closes. It is -1 until a comment opens.
            /// </summary>
            public int pState;
            /// <summary>
            /// Count of mask characters matched so far. classChar holds the mask character expected
            /// next.
            /// </summary>
            public int comparePosition;
            /// <summary>
            /// Index just after the '{' of the body being collected.
            /// </summary>
            public int definitionStart;
            public char classChar;
        }
    }
}
