/*
 * Describes one CSS class property that references a color within a theme, written as XML
 * attributes. ShouldSerializeSelectorType follows the XmlSerializer convention, so selectorType is
 * left out when it is Unknown.
 */
using LanviRa.Utils.DesignSystemCfg;
using System.Xml.Serialization;

namespace LanviRa.Utils.Preview
{
    public class ReferrerClass
    {
        [XmlAttribute("themeName")]
        public string ThemeName;
        [XmlAttribute("selectorType")]
        public CssSelectorTypes SelectorType;
        [XmlAttribute("className")]
        public string Name;
        [XmlAttribute("propertyName")]
        public string PropertyName;

        public bool ShouldSerializeSelectorType()
        {
            return SelectorType != CssSelectorTypes.Unknown;
        }

        public int CompareTo(ReferrerClass themeClassReference)
        {
            // Part boundaries are not kept, so ("ab","c") and ("a","bc") compare equal.
            return (ThemeName + Name + PropertyName).CompareTo(themeClassReference.ThemeName + themeClassReference.Name + themeClassReference.PropertyName);
        }
    }
}
