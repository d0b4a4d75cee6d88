/*
 * Models one element of a form tree. Each element has two tag names, a case-insensitive dictionary
 * of attributes and a separate dictionary of custom properties, and it writes itself out as a
 * self-closing markup element. Typed add and get helpers store booleans as GXBooleanProperty names
 * and enums as split text, and read values back through Convert.ChangeType or parsing. The
 * m_Parent link lets any element find its root WebForm. The root's IsResponsiveForm flag decides
 * which tag name is written and which attribute key holds the control name. Rendering runs
 * startHTMLTag and then endHTMLTag, and startHTMLTag stores the custom properties into the
 * attributes as it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Language.GeneratorUtilities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using System.Reflection;
using LanviRa.Utils.Lang;
using System.Web;
using Jalnora.Genexus.Common.Properties.ATT;

namespace LanviRa.Utils
{
    public class HTMLTag
    {
        /// <summary>
        /// TagLoaded returns the layout name only while this is true; the tag setter and Clear
        /// reset it to false.
        /// </summary>
        private bool m_LoadedTag = false;
        /// <summary>
        /// Rendered as attributes. Keys ignore case, so "Class" and "class" share one entry, and
        /// that entry keeps the spelling it was first added with.
        /// </summary>
        private Dictionary<string, Object> tagProperties;
        /// <summary>
        /// Never rendered directly: startHTMLTag packs these into the single
        /// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute.
        /// </summary>
        private Dictionary<string, Object> customProperties;
        /// <summary>
        /// Null marks this element as the root of its tree, which RootNode relies on.
        /// </summary>
        public HTMLContainerTag m_Parent;
        private string m_LayoutTagName;
        private string m_HTMLTagName;

        /// <summary>
        /// Produces for example "div (btnOk)", or "No HTML tag" when there is no HTML name. Reading
        /// ControlName resolves the root form through ControlNameId.
        /// </summary>
        public override string ToString()
        {
            string result;
            if (this.m_HTMLTagName == null)
            {
                result = "No HTML tag";
            }
            else
            {
                result = this.m_HTMLTagName;
            }
            if (this.ControlName != null)
            {
                result = result + " (" + this.ControlName + ")";
            }
            return result;
        }

        /// <summary>
        /// Chosen on every read from the root form's flag: responsive forms use the layout name and
        /// other forms use the HTML name.
        /// </summary>
        public string tag
        {
            get
            {
                bool isResponsiveForm = this.IsResponsiveForm;
                string result;
                if (isResponsiveForm)
                {
                    result = this.m_LayoutTagName;
                }
                else
                {
                    result = this.m_HTMLTagName;
                }
                return result;
            }
            // Writes both names, so tag returns the same value whichever form type the root has.
            private set
            {
                this.m_LayoutTagName = value;
                this.m_LoadedTag = false;
                this.m_HTMLTagName = value;
            }
        }

        /// <summary>
        /// Names become empty strings rather than null, so ToString no longer prints "No HTML tag".
        /// The root cache is dropped so the next RootNode read walks the parents again.
        /// </summary>
        public virtual void Clear()
        {
            this.tagProperties.Clear();
            this.m_HTMLTagName = "";
            this.m_LayoutTagName = "";
            this.customProperties.Clear();
            this.m_Parent = null;
            this.m_RootNodeLoaded = false;
            this.m_LoadedTag = false;
            this.m_RootNode = null;
        }

        /// <summary>
        /// Public entry point to the private tag setter.
        /// </summary>
        public void SetTag(string Tag)
        {
            this.tag = Tag;
        }


        public string TagLoaded
        {
            get
            {
                bool flag = this.m_LoadedTag;
                string result;
                if (flag)
{
result = this.m_LayoutTagName;
}
else
{
    result = null;
}
                return result;
            }
        }

        /// <summary>
        /// Valid only while m_RootNodeLoaded is true.
        /// </summary>
        private WebForm m_RootNode;
        private bool m_RootNodeLoaded = false;

        /// <summary>
        /// Resolves the root once and caches it. For a Table under a parentless Form,
        /// Table.RootNode calls Form.RootNode, which returns the Form itself, and both elements
        /// cache it. A parentless element that is not a WebForm caches null.
        /// </summary>
        public WebForm RootNode
        {
            get
            {
                bool rootNodeLoaded = this.m_RootNodeLoaded;
                if (!rootNodeLoaded)
                {
                    bool flag = this.m_Parent == null;
                    if (flag)
                    {
                        this.m_RootNode = (this as WebForm);
                    }
                    else
                    {
                        this.m_RootNode = (this.m_Parent.RootNode as WebForm);
                    }
                    this.m_RootNodeLoaded = true;
                }
                return this.m_RootNode;
            }
        }

        /// <summary>
        /// Every element defers to its root. The setter on this class ignores the value.
        /// </summary>
        public virtual bool IsResponsiveForm
        {
            get
            {
                return this.RootNode.IsResponsiveForm;
            }
            set
            {                

            }
        }

        public virtual bool IsHTMLForm
        {
            get
            {
                return this.IsResponsiveForm == false;
            }
        }

        /// <summary>
        /// Both dictionaries compare keys with invariant-culture case-insensitivity, which every
        /// later lookup depends on.
        /// </summary>
        public HTMLTag(string LayoutTagName, string HTMLTagName, HTMLContainerTag Parent)
        {
            this.m_LayoutTagName = LayoutTagName;
            this.m_HTMLTagName = HTMLTagName;
            this.m_Parent = Parent;
            this.tagProperties = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
            this.customProperties = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// An element with a="1" and b="2" gives a="1", b="2". Values are inserted as they are,
        /// without escaping.
        /// </summary>
        public static string XMLNodeAttributes(XmlNode xmlnode)
        {
            var attribs = new List<string>();
            foreach (XmlAttribute attr in xmlnode.Attributes)
            {
                attribs.Add(attr.Name + "=\"" + attr.Value + "\"");
            }
            return String.Join(", ", attribs);
        }

        /// <summary>
        /// Last write wins. A null key is ignored. A null value is stored, but it is skipped when
        /// rendering.
        /// </summary>
        public void AddProperty<T>(string key, T value)
        {
            if (key != null)
            {
                if (tagProperties.ContainsKey(key))
                {
                    tagProperties[key] = value;
                }
                else
                {
                    tagProperties.Add(key, value);
                }
            }
        }

        /// <summary>
        /// A missing key yields default(T). A stored int read as string is converted by ChangeType,
        /// so 5 becomes "5".
        /// </summary>
        public T GetProperty<T>(string key)
        {
            bool b;
            object s;
            b = this.tagProperties.TryGetValue(key, out s);
            if (b)
            {
                return (T)Convert.ChangeType(s, typeof(T));
            }
            return default(T);
        }

        /// <summary>
        /// Unlike AddProperty, the first write wins: a second value for an existing key is dropped,
        /// as is a null key or value.
        /// </summary>
        public void AddCustomProperty<T>(string key, T value)
        {
            bool notNull = value != null;
            bool b;
            notNull = notNull && key != null;
            if (notNull)
            {
                b = customProperties.ContainsKey(key);
                if (!b)
                {
                    customProperties.Add(key, value);
                }
            }
        }


        public T GetCustomProperty<T>(string key)
        {
            bool b;
            object s;
            b = this.customProperties.TryGetValue(key, out s);
            if (b)
            {
                return (T)Convert.ChangeType(s, typeof(T));
            }
            return default(T);
        }

        /// <summary>
        /// A null value reaches AddCustomProperty, which ignores it, so null leaves the dictionary
        /// unchanged.
        /// </summary>
        public void AddBooleanCustomProperty(string key, bool? value)
        {
            bool b = value == null;
            bool b2 = b;
            bool value2;
            if (b2)
            {
                this.AddCustomProperty<bool?>(key, value);
            }
            else
            {
                value2 = value.Value;
                bool value3 = value2;
                string value4;
                if (value3)
                {
                    value4 = Constants.GXBooleanProperty.True.ToString();
                }
                else
                {
                    value4 = Constants.GXBooleanProperty.False.ToString();
                }
                this.AddCustomProperty<string>(key, value4);
            }
        }

        /// <summary>
        /// Only the exact True name reads as true. Any other stored text reads as false, and a
        /// missing key reads as null.
        /// </summary>
        public bool? GetBooleanCustomProperty(string key)
        {
            string customProperty;
            customProperty = this.GetCustomProperty<string>(key);
            bool? result;
            bool b;
            b = customProperty == null;
            if (b)
            {
                result = null;
            }
            else
            {
                result = new bool?(customProperty == Constants.GXBooleanProperty.True.ToString());
            }
            return result;
        }

        /// <summary>
        /// Whitespace is removed before the case-insensitive parse, so stored text such as "Text
        /// Block" parses as TextBlock. Text that matches no member makes Enum.Parse throw.
        /// </summary>
        public T? GetEnumProperty<T>(string key) where T : struct
        {
            bool b;
            string property;
            property = this.GetProperty<string>(key);
            b = property == null;
            T? result;
            string value2;
            string value3;
            if (b)
            {
                result = null;
            }
            else
            {
                value2 = property;
                value3 = Strings.RemoveWhitespace(value2);
                result = new T?((T)Enum.Parse(typeof(T), value3, true));
            }
            return result;
        }

        /// <summary>
        /// Writes only when the key is absent. Setting ControlType a second time therefore keeps
        /// the first value, unlike AddProperty.
        /// </summary>
        public void AddEnumProperty<T>(string key, T value)
        {
            bool notNull = value != null;
            bool b;
            notNull = notNull && key != null;
            if (notNull)
            {
                b = !tagProperties.ContainsKey(key);
                if (b)
                {
                    this.tagProperties.Add(key, value.ToString().SplitCamelCase());
                }
            }
        }

        /// <summary>
        /// Unlike the custom variant, null is stored through AddProperty and overwrites any earlier
        /// value. GetBooleanProperty then reads it back as null.
        /// </summary>
        public void AddBooleanProperty(string key, bool? value)
        {
            bool b = value == null;
            bool b2 = b;
            bool value2;
            if (b2)
            {
                this.AddProperty<bool?>(key, value);
            }
            else
            {
                value2 = value.Value;
                bool value3 = value2;
                string value4;
                if (value3)
                {
                    value4 = Constants.GXBooleanProperty.True.ToString();
                }
                else
                {
                    value4 = Constants.GXBooleanProperty.False.ToString();
                }
                this.AddProperty<string>(key, value4);
            }
        }

        public bool? GetBooleanProperty(string key)
        {
            string property;
            property = this.GetProperty<string>(key);
            bool? result;
            bool b;
            b = property == null;
            if (b)
            {
                result = null;
            }
            else
            {
                result = new bool?(property == Constants.GXBooleanProperty.True.ToString());
            }
            return result;
        }

        /// <summary>
        /// The value is read as a string and parsed. A missing key, a stored null or non-numeric
        /// text all give null, because TryParse fails on each.
        /// </summary>
        public int? GetIntProperty(string key)
        {
            int result;
            int result2;
            result = 0;
            bool b = int.TryParse(this.GetProperty<string>(key), out result);
            bool b2 = b;
            int? result3;
            if (b2)
            {
                result2 = result;
                result3 = new int?(result2);
            }
            else
            {
                result3 = null;
            }
            return result3;
        }

        /// <summary>
        /// Stored as a boxed int. GetIntProperty returns it through the string round trip.
        /// </summary>
        public void AddIntProperty(string key, int? value)
        {
            this.AddProperty<int?>(key, value);
        }

        /// <summary>
        /// Cached on first use and not reset by Clear.
        /// </summary>
        private string m_ControlNameId;

        //AKA Control Name ID
        private string ControlNameId()
        {
            // Responsive forms use "controlName". On HTML forms, Text, Image and Table use "id"
            // and other elements use "ControlName". Keys ignore case, so the two spellings address
            // one entry and differ only in how a new attribute is written.
            bool flag = this.m_ControlNameId == null;
            if (flag)
            {
                bool flag5 = this.IsHTMLForm;
                if (!flag5)
                {
                    this.m_ControlNameId = "controlName";
                }
                else
                {
                    bool flag2 = this is WebForm.Text;
                    bool flag3 = this is WebForm.Image;
                    bool flag4 = this is WebForm.Table;
                    if (flag2 || flag3 || flag4)
                    {
                        this.m_ControlNameId = "id";
                    }
                    else
                    {
                        this.m_ControlNameId = "ControlName";
                    }
                }
            }
            return this.m_ControlNameId;
        }

        /// <summary>
        /// Reads the attribute first and falls back to the custom property. The setter writes only
        /// the attribute.
        /// </summary>
        public string BaseControlName
        {
            get
            {
                string text1, text2;
                text1 = this.GetProperty<string>(ControlNameId());
                text2 = this.GetCustomProperty<string>(ControlNameId());
                return text1 ?? text2;
            }
            set
            {
                this.AddProperty<string>(ControlNameId(), value);
            }
        }

        public virtual string ControlName
        {
            get
            {
                return BaseControlName;
            }
            set
            {
                BaseControlName = value;
            }
        }


        /// <summary>
        /// The theme class, title and ControlType accessors map to fixed attribute keys, so each is
        /// rendered as that attribute.
        /// </summary>
        public virtual string themeClass
        {
            get
            {
                return this.GetProperty<string>("class");
            }
            set
            {
                this.AddProperty<string>("class", value);
            }
        }

        public virtual string themeClassRef
        {
            get
            {
                return this.GetProperty<string>("classref");
            }
            set
            {
                this.AddProperty<string>("classref", value);
            }
        }

        public virtual string Tooltip
        {
            get
            {
                return this.GetProperty<string>("title");
            }
            set
            {
                this.AddProperty<string>("title", value);
            }
        }
        public virtual ControlType_Enum? ControlType
        {
            get
            {
                return this.GetEnumProperty<ControlType_Enum>("ControlType");
            }
            set
            {
                this.AddEnumProperty<ControlType_Enum?>("ControlType", value);
            }
        }

        /// <summary>
        /// Custom properties become an XML-like block stored through AddProperty, which replaces
        /// the block from any earlier render. Custom {W:"1&lt;2"} gives
        /// &lt;Properties&gt;&lt;Property&gt;&lt;Name&gt;W&lt;/Name&gt;&lt;Value&gt;1&amp;lt;2&lt;/Value&gt;&lt;/Property&gt;&lt;/Properties&gt;.
        /// That block is HTML-encoded again when it is written as an attribute.
        /// </summary>
        internal void startHTMLTag(ref StringBuilder sb)
        {
            Dictionary<string, Object>.Enumerator properties;
            if (this.customProperties != null)
            {
                bool flag = this.customProperties.Count > 0;
                if (flag)
                {
                    StringBuilder tempValue = new StringBuilder("<Properties>");
                    properties = this.customProperties.GetEnumerator();


                    while (properties.MoveNext())
                    {
                        var prop = properties.Current;
                        if (prop.Key != null && prop.Value != null)
                        {
                            tempValue.AppendFormat("<Property><Name>{0}</Name><Value>{1}</Value></Property>", prop.Key, HttpUtility.HtmlEncode(prop.Value.ToString()));
                        }
                    }
                   
                    
                    tempValue.Append("</Properties>");
                    this.AddProperty<string>("PATTERN_ELEMENT_CUSTOM_PROPERTIES", tempValue.ToString());
                }
            }
            // Writes "<", the resolved tag and each non-null attribute as key="encoded value". The
            // element is left open.
            sb.Append("<");
            properties = this.tagProperties.GetEnumerator();
            sb.Append(this.tag);
            while (properties.MoveNext())
            {
                var prop = properties.Current;
                if (prop.Key != null && prop.Value != null)
                {
                    sb.Append(" ");
                    sb.Append(prop.Key);
                    sb.Append("=\"");
                    sb.Append(HttpUtility.HtmlEncode(prop.Value.ToString()));
                    sb.Append("\"");
                }
            }
            
        }

        /// <summary>
        /// Renders a self-closing element with no children.
        /// </summary>
        public virtual void GetHTML(ref StringBuilder sb)
        {
            startHTMLTag(ref sb);
            endHTMLTag(ref sb);
        }

        internal void endHTMLTag(ref StringBuilder sb)
        {
            sb.Append("/>");
        }

        /// <summary>
        /// Yields exactly one name, which may be null.
        /// </summary>
        public virtual IEnumerable<string> ControlNames()
        {
            yield return this.ControlName;
        }

        /// <summary>
        /// Case-insensitive. String.Compare treats two nulls as equal, so a null argument matches
        /// an element without a control name.
        /// </summary>
        public bool HasControlName(string ControlName)
        {
            bool result;
            if (String.Compare(this.ControlName, ControlName, true) == 0)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Compares against the tag name that fits the root form's type, so the same element can
        /// match different names.
        /// </summary>
        public bool IsTag(string tag)
        {
            bool result;
            if (String.Compare(this.tag, tag, true) == 0)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
