/*
 * Supplies the selectable entries for a drop-down style setting from arrays that subclasses
 * provide. Values builds the list on first access and caches it, optionally putting an empty entry
 * first. GetItem searches that cached list. Since the cache is never rebuilt, later changes to the
 * arrays or to EmptyItem do not show up.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LanviRa.Utils.GX_Blocks;

namespace LanviRa.Utils.DesignSystemCfg
{
    public abstract class ComboCfgProperty : CfgProperty
    {
        /// <summary>
        /// This empty string is both the value of the leading empty entry and what GetItem compares
        /// a null lookup against.
        /// </summary>
        public const string EmptyValue = "";
        private readonly string[] m_itemDescriptions;
        private readonly bool m_emptyItem;
        private readonly string m_emptyItemDescription = "";
        private List<ComboValue> m_values;
        protected abstract string[] ItemValues { get; }
		protected virtual string[] ItemDescriptions
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return m_itemDescriptions; }
        }
        public virtual bool EmptyItem
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return m_emptyItem; }
        }
        public virtual string EmptyItemDescription
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return m_emptyItemDescription; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] protected ComboCfgProperty()
        { }

        public struct ComboValue
        {
            public string Value;
            public string Description;

            [MethodImpl(MethodImplOptions.NoInlining)] public ComboValue(string value, string description)
            {
                Value = value;
                Description = description;
            }

            // for combobox usage
            [MethodImpl(MethodImplOptions.NoInlining)] public override string ToString()
            {
                return Description;
            }
        }

        public List<ComboValue> Values
        {
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        get
            {
	            if (m_values == null)
	            {
		            m_values = new List<ComboValue>();

		            if (EmptyItem)
		            {
			            m_values.Add(new ComboValue(EmptyValue, EmptyItemDescription));
		            }

		            // Without descriptions, each value doubles as its own label. With them, they
		            // are paired by index, so the descriptions array must be at least as long as
		            // ItemValues. For example, values {"a","b"} with EmptyItem on give ("",
		            // EmptyItemDescription), ("a","a"), ("b","b").
		            if (ItemDescriptions == null)
		            {
			            m_values.AddRange(ItemValues.Select(x => new ComboValue(x, x)).ToList());
		            }
		            else
		            {
			            for (int i = 0; i < ItemValues.Length; i++)
			            {
				            m_values.Add(new ComboValue(ItemValues[i], ItemDescriptions[i]));
			            }
		            }
	            }

	            return m_values;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] public ComboValue GetItem(string value)
        {
	        // A null lookup matches the empty entry only when one exists. Otherwise a missing
	        // value returns the default ComboValue, whose Value and Description are both null.
	        if (value == null && EmptyItem)
	        {
		        value = string.Empty;
	        }
	        return Values.FirstOrDefault(x => x.Value == value);
        }
    }
}
