/*
 * Reads and writes an image item's options, which are kept as one comma-separated string of
 * key:value pairs. GetOptions parses that string into a dictionary with case-insensitive keys, and
 * the setters change such a dictionary. SetOptions writes the dictionary back onto the item's
 * image, or resets the stored property when nothing is left. EqualOptions compares the parsed
 * options with a requested set.
 */
using System.Collections.Generic;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Properties;
using System.Runtime.CompilerServices;
using System.Linq;

namespace LanviRa.Utils
{
    public static class ImageItemMethods
    {
        /// <summary>
        /// Returns <code>true</code> if the image item has the same options that the ones specified in <code>options</code>.
        /// Additionally, all image fromn imgItem must be included in options.
        /// </summary>
        /// <param name="imgItem"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]

        public static bool EqualOptions(this ImageItem imgItem, Dictionary<string, string> options)
        {
            var currentOptions = imgItem.GetOptions();

            if (options == null)
            {
                // A null options argument is treated as an empty request, so it matches only when
                // the item has no options.
                return currentOptions.Count == 0;
            }

            // Both directions are checked, so an extra key on either side fails the match, while
            // values compare case-sensitively. Example: an item with "size:small" matches
            // {size:small} but not {size:small, color:red}, because color is missing from the
            // item.
            return options.All(x => currentOptions.ContainsKey(x.Key) && currentOptions[x.Key] == x.Value) && 
                currentOptions.All(x => options.ContainsKey(x.Key) && options[x.Key] == x.Value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        public static Dictionary<string, string> GetOptions(this ImageItem imgItem)
        {
            Dictionary<string, string> currentOptions = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

            // Example: "size:small,shape:round" gives two entries. A fragment without a colon is
            // skipped. For a repeated key the first occurrence wins, and text after a second colon
            // in a fragment is dropped.
            foreach (string option in imgItem.Options.Split(','))
            {
                string[] optKeyValue = option.Split(':');
                if (optKeyValue.Length >= 2 && !currentOptions.ContainsKey(optKeyValue[0]))
                {
                    currentOptions.Add(optKeyValue[0], optKeyValue[1]);
                }
            }

            return currentOptions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        public static void SetOption(this ImageItem imgItem, string optionName, string optionValue)
        {
            SetOption(imgItem, imgItem.GetOptions(), optionName, optionValue);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]

        public static void SetOption(this ImageItem imgItem, Dictionary<string,string> options, string optionName, string optionValue)
        {
            // A blank or whitespace-only value removes the option instead of storing it. If the
            // key is absent, nothing changes.
            if (string.IsNullOrWhiteSpace(optionValue))
            {
                if (options.ContainsKey(optionName))
                {
                    options.Remove(optionName);
                }
            }
            else
            {
                options[optionName] = optionValue;
            }

            SetOptions(imgItem, options);
        }

        /// <summary>
        /// Changes options and adds options that don't exists. Options with empty values in <code>options</code> are removed.
        /// </summary>
        /// <param name="imgItem"></param>
        /// <param name="options"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]

        public static void UpsertOptions(this ImageItem imgItem, Dictionary<string, string> options)
        {
            if (options == null || options.Count == 0) 
            {
                return;
            }

            Dictionary<string, string> currentOptions = imgItem.GetOptions();
            foreach (KeyValuePair<string, string> keyValue in options)
            {
                // Unlike SetOption, a blank value for a key that is not already present is stored
                // as it is. It is then written out as "key:", which GetOptions reads back as an
                // entry with an empty value.
                if (currentOptions.ContainsKey(keyValue.Key) && string.IsNullOrWhiteSpace(keyValue.Value))
                {
                    currentOptions.Remove(keyValue.Key);
                }
                else
                {
                    currentOptions[keyValue.Key] = keyValue.Value;
                }
            }

            SetOptions(imgItem, currentOptions);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        public static void SetOptions(this ImageItem imgItem, Dictionary<string, string> options)
        {
            // An empty dictionary clears the stored "DesignSystemOptions" property instead of
            // writing an empty string.
            if (options.Count == 0)
            {
                imgItem.Image.ResetProperty("DesignSystemOptions");
            }
            else
            {
                // Entries are joined in the dictionary's enumeration order, in the same key:value,
                // comma-separated format that GetOptions parses.
                SINGLEIMAGE.SetOptions(imgItem.Image, string.Join(",", options.Select(x => x.Key + ":" + x.Value)));
            }
        }
    }
}
