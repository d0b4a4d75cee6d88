/*
 * Maps configuration records to XML. CfgItem pairs a class name with a CfgPropertyTypes value and
 * builds its CfgProperty lazily from that type through CfgProperty.Create. It can also find its
 * counterpart in a list of SizableItem or CfgItem entries by matching class name and type.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class SynchedClass
    {
        [XmlAttribute("name")]
        public string Name;
        public override string ToString()
        {
            return Name;
        }
    }

    public class CfgItem
    {
        [XmlAttribute("className")]
        public string ClassName;

        [XmlAttribute("type")]
        public CfgPropertyTypes Type;

        private CfgProperty m_cfgProperty;
        public CfgProperty CfgProperty
        {
            get {
                // Built on the first read from the Type set at that moment. Changing Type
                // afterwards does not replace the cached property.
                if (m_cfgProperty == null)
                    m_cfgProperty = CfgProperty.Create(Type);
                return m_cfgProperty;
            }
        }

        public bool IsInList(IList<SizableItem> list, out SizableItem item)
        {
            // Both ClassName and Type must match, and the first match wins. If nothing matches,
            // item is null and the method returns false.
            item = list.FirstOrDefault(x => x.ClassName == ClassName && x.Type == Type);
            return item != null;
        }
        public bool IsInList(IList<CfgItem> list, out CfgItem item)
        {
            item = list.FirstOrDefault(x => x.ClassName == ClassName && x.Type == Type);
            return item != null;
        }
        public override string ToString()
        {
            return string.Format("{0}-{1}", ClassName, Type);
        }
    }
}
