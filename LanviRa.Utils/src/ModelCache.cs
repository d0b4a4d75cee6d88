/*
 * Keeps a separate key/value cache for each model in a static dictionary keyed by the model
 * entity's key. Each model's entries live in an inner dictionary with case-insensitive keys.
 * SetValue creates that inner dictionary on demand, GetValue and ResetValue go through IsCached,
 * and the whole inner dictionary is dropped whenever a model is opened or closed.
 */
using System;
using System.Collections.Generic;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Objects;
using System.Runtime.CompilerServices;

namespace LanviRa.Utils
{
    /// <summary>
    /// Class to handle cache values in the current model.
    /// When the model is closed the cache is cleanned.
    /// </summary>
	public static class ModelCache
    {
        private static Dictionary<EntityKey, Dictionary<string, object>>
            Values;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static ModelCache()
        {
            Context.Opened += Context_Changed;
            Context.Closed += Context_Changed;
            Values = new Dictionary<EntityKey, Dictionary<string, object>>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        private static void Context_Changed(object model)
        {
            // Runs on both open and close, so a reopened model starts with an empty cache.
            if (Values.ContainsKey(((Entity)model).Key))
            {
                Values.Remove(((Entity)model).Key);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        public static void SetValue<T>(KBModel model, string key, T value)
        {
            if (!(Values.ContainsKey(((Entity)model).Key)))
            {
                Values.Add(((Entity)model).Key, new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase));
            }

            Values[((Entity)model).Key][key] = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        public static bool IsCached(KBModel model, string key)
        {
            return Values.ContainsKey(((Entity)model).Key) && Values[((Entity)model).Key].ContainsKey(key);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        public static T GetValue<T>(KBModel model, string key)
        {
            if (IsCached(model, key))
            {
                // The stored object's exact runtime type must equal T, so a subtype, an interface
                // T or a stored null all fall through to default(T). Example: a stored
                // List<string> read as IEnumerable<string> returns null.
                if (Values[((Entity)model).Key][key]?.GetType() == typeof(T))
                {
                    return (T)Values[((Entity)model).Key][key];
                }
            }
            return default(T);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        public static void ResetValue(KBModel model, string key)
        {
            if (IsCached(model, key))
            {
                Values[((Entity)model).Key].Remove(key);
            }
        }
    }
}
