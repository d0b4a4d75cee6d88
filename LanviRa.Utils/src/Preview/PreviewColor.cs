/*
 * Holds one named color and the ordered, duplicate-free list of CSS class references that use it,
 * serialized to XML as a Name attribute plus a referrerClasses array. AddReferrerClass keeps that
 * list sorted by ReferrerClass.CompareTo, and GetColorReferences filters it by theme. Equality and
 * hash codes depend on Name alone.
 */
using LanviRa.Utils.DesignSystemCfg;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LanviRa.Utils.Preview
{
    public class PreviewColor
    {
        [XmlAttribute("Name")]
        public string Name;
        [XmlArray("referrerClasses")]
        [XmlArrayItem("referrerClass")]
        public List<ReferrerClass> ReferrerClasses;

        public PreviewColor()
        {
        }

        public PreviewColor(string name) : this()
        {
            Name = name;
        }

        /// <summary>
        /// Each item goes through AddReferrerClass, so the sort order and duplicate removal still
        /// hold after a bulk add.
        /// </summary>
        public void AddReferrerClasses(IEnumerable<ReferrerClass> referrerClasses)
        {
            foreach (ReferrerClass themeClassReference in referrerClasses)
            {
                AddReferrerClass(themeClassReference);
            }
        }

        public IEnumerable<ReferrerClass> GetColorReferences(string themeName)
        {
            // A null list yields nothing; the theme match uses ordinal string equality, so a null
            // themeName matches only references whose ThemeName is null.
            if (ReferrerClasses != null)
            {
                foreach (ReferrerClass refClass in ReferrerClasses)
                {
                    if (refClass.ThemeName != themeName)
                    {
                        continue;
                    }
                    yield return refClass;
                }
            }
        }

        public void AddReferrerClass(ReferrerClass themeClassReference)
        {
            // The list is created on first use because it stays null after the default
            // constructor.
            if (ReferrerClasses == null)
            {
                ReferrerClasses = new List<ReferrerClass>();
            }
            // Skips entries that sort lower, drops the new entry if an equal one exists, and
            // otherwise inserts before the first greater one; e.g. adding b to [a, c] moves i to
            // 1, finds c greater, giving [a, b, c].
            int i = 0;
            while (i < ReferrerClasses.Count)
            {
                int num = ReferrerClasses[i].CompareTo(themeClassReference);
                if (num == 0)
                {
                    return;
                }
                if (num < 0)
                {
                    i = checked(i + 1);
                    continue;
                }
                ReferrerClasses.Insert(i, themeClassReference);
                return;
            }
            // Reached when no existing entry sorts higher, including when the list is empty.
            ReferrerClasses.Add(themeClassReference);
        }

        public override bool Equals(object obj)
        {
            return obj is PreviewColor previewColor && string.Equals(previewColor.Name, Name);
        }

        public int CompareTo(PreviewColor previewColor)
        {
            return string.Compare(Name, previewColor.Name);
        }

        public override int GetHashCode()
        {
            return 539060726 + EqualityComparer<string>.Default.GetHashCode(Name);
        }
    }
}
