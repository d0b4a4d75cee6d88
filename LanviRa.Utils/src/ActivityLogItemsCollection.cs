/*
 * Wraps a private List<ActivityLogItem> behind IList<ActivityLogItem> and forwards every list
 * operation to it. The TypeConverter attribute links the type to
 * ActivityLogItemsCollectionConverter, which writes the items as JSON. ToString gives a shorter
 * Name:Value text for display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace LanviRa.Utils
{
    [TypeConverter(typeof(ActivityLogItemsCollectionConverter))]
    public class ActivityLogItemsCollection : IList<ActivityLogItem>
    {
        private List<ActivityLogItem> m_items;

        /// <summary>
        /// A shared instance that starts with no items, so ToString on it returns "(none)".
        /// </summary>
        public static readonly ActivityLogItemsCollection Empty = new ActivityLogItemsCollection();

        public override String ToString()
        {
            // Items a=1 and b=2 give "a:1;b:2;", with every pair followed by a semicolon. Names or
            // values that contain ':' or ';' are written as is, without escaping.
            if (Count == 0)
                return "(none)";

            System.Text.StringBuilder csv = new System.Text.StringBuilder();
            foreach (ActivityLogItem item in this)
            {
                csv.Append(item.Name);
                csv.Append(":");
                csv.Append(item.Value);
                csv.Append(";");
            }
            return csv.ToString();
        }

        /// <summary>
        /// Indexing goes straight to the inner list, so an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException, as List&lt;T&gt; does.
        /// </summary>
        public ActivityLogItem this[int index]
        {
            get { return m_items[index]; }
            set { m_items[index] = value; }
        }

        public int Count
        {
            get
            {
                return m_items.Count;
            }
        }

        /// <summary>
        /// Always false, since Add, Insert, Remove, RemoveAt, Clear and the indexer setter all
        /// change the inner list.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public void Add(ActivityLogItem item)
        {
            m_items.Add(item);
        }

        public void Clear()
        {
            m_items.Clear();
        }

        public bool Contains(ActivityLogItem item)
        {
            return m_items.Contains(item);
        }

        public void CopyTo(ActivityLogItem[] array, int arrayIndex)
        {
            m_items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<ActivityLogItem> GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        public int IndexOf(ActivityLogItem item)
        {
            return m_items.IndexOf(item);
        }

        public void Insert(int index, ActivityLogItem item)
        {
            m_items.Insert(index, item);
        }

        public bool Remove(ActivityLogItem item)
        {
            return m_items.Remove(item);
        }

        public void RemoveAt(int index)
        {
            m_items.RemoveAt(index);
        }

        /// <summary>
        /// The non-generic enumerator is the same List&lt;T&gt; enumerator, so foreach over either
        /// interface visits the items in list order.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        /// <summary>
        /// The inner list is created here, which lets every member above use m_items without a null
        /// check.
        /// </summary>
        public ActivityLogItemsCollection() : base()
        {
            m_items = new List<ActivityLogItem>();
        }

    }
}
