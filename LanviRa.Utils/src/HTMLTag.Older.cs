/*
 * Base for all element kinds: it holds the tag name, name, id, attributes and rendering flags, and
 * writes the opening-tag text shared by every element. The constructor inherits two flags from the
 * parent and records the nearest "form" ancestor when that ancestor is a FormTag. startHTMLTag
 * writes "<", the name and the attributes but no closing ">", and container subclasses finish it.
 * Clear, the copy constructor and Copy each handle a different subset of fields, so adding a field
 * means deciding its place in all three.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace LanviRa.Utils
{
	public abstract class HTMLTag
	{
		public string LayoutTagName { get; set; } = "";

		public string tag { get; set; } = "";

		public string tag_override { get; set; } = "";

		/// <summary>
		/// The helper methods below store keys lower-cased, but this field is public, so direct
		/// writes can bypass that.
		/// </summary>
		public Dictionary<string, string> attributes = new Dictionary<string, string>();

		public string controlname { get; set; } = "";
		public string controlname_override { get; set; } = "";

		public HTMLContainerTag Parent { get; set; }

		public bool hidden { get; set; } = false;

		public bool transparent { get; set; } = false;

		public string visibility { get; set; } = "";

		public string metadata { get; set; } = "";

		public bool autoresize { get; set; } = false;
		public string condition { get; set; } = "";

		public string id { get; set; } = "";
		public string repeatindex { get; set; } = "";

		private string m_innerHTML = "";
		public string innerXML
		{
			get { return m_innerHTML; }
			set { m_innerHTML = value; }
		}

		public HTMLTag(string LayoutTagName, string HTMLTagName, HTMLContainerTag Parent)
		{
			this.Parent = Parent;

			this.LayoutTagName = LayoutTagName;

			this.tag = HTMLTagName;

			// Both flags are copied once here, so later changes on the parent do not propagate.
			if (Parent != null)
			{
				isclickendisabled = Parent.isclickendisabled;
				isInRepeaterLine = Parent.isInRepeaterLine;
				if (Parent is HTMLContainerTag)
				{
					// Only the nearest "form" ancestor is considered; if it is not a FormTag, the
					// as-cast yields null and containform stays null instead of searching further
					// up.
					FormTag tag = ((HTMLContainerTag)Parent).GetCloserParentByTagName("form") as FormTag;
					if (tag != null)
					{
						m_containformtag = tag;
					}
				}
			}
		}

		public FormTag containform
		{
			get { return m_containformtag; }
		}

		public bool isServerOnly { get; set; } = false;

		public bool htmlviewonly { get; set; } = false;

		public bool isclickendisabled { get; set; } = false;

		public bool isInRepeaterLine { get; set; } = false;

		private FormTag m_containformtag = null;

		public int attributeCount { get { return attributes.Count; } }

		/// <summary>
		/// Keeps tag, LayoutTagName, id, controlname, visibility, condition, repeatindex, Parent,
		/// isInRepeaterLine and containform; it resets the overrides, flags, metadata, attributes
		/// and inner text.
		/// </summary>
		public virtual void Clear()
		{
			tag_override = "";
			controlname_override = "";
			hidden = false;
			transparent = false;
			autoresize = false;
			metadata = "";
			attributes.Clear();
			isServerOnly = false;
			htmlviewonly = false;
			isclickendisabled = false;
			m_innerHTML = "";
		}

		/// <summary>
		/// When true, startHTMLTag omits any "value" attribute; the shown code only copies it from
		/// another tag.
		/// </summary>
		private bool DisablePasswordValueRendering = false;

		/// <summary>
		/// Leaves Parent, attributes, innerXML, containform and isInRepeaterLine at their defaults.
		/// </summary>
		internal HTMLTag(HTMLTag Source)
		{
			this.LayoutTagName = Source.LayoutTagName;
			this.tag = Source.tag;
			this.tag_override = Source.tag_override;
			this.hidden = Source.hidden;
			this.transparent = Source.transparent;
			this.visibility = Source.visibility;
			this.metadata = Source.metadata;
			this.autoresize = Source.autoresize;
			this.condition = Source.condition;
			this.isServerOnly = Source.isServerOnly;
			this.htmlviewonly = Source.htmlviewonly;
			this.isclickendisabled = Source.isclickendisabled;
			this.DisablePasswordValueRendering = Source.DisablePasswordValueRendering;
			this.id = Source.id;
			this.repeatindex = Source.repeatindex;
			this.controlname = Source.controlname;
			this.controlname_override = Source.controlname_override;
		}

		public virtual void Copy(HTMLTag Source)
		{
			// Clear runs first, so attributes and innerXML end up empty: they are not copied from
			// Source.
			Clear();

			this.LayoutTagName = Source.LayoutTagName;
			this.tag = Source.tag;
			this.tag_override = Source.tag_override;
			this.hidden = Source.hidden;
			this.transparent = Source.transparent;
			this.visibility = Source.visibility;
			this.metadata = Source.metadata;
			this.autoresize = Source.autoresize;
			this.condition = Source.condition;
			this.isServerOnly = Source.isServerOnly;
			this.htmlviewonly = Source.htmlviewonly;
			this.isclickendisabled = Source.isclickendisabled;
			this.DisablePasswordValueRendering = Source.DisablePasswordValueRendering;
			this.id = Source.id;
			this.repeatindex = Source.repeatindex;
			this.controlname = Source.controlname;
			this.controlname_override = Source.controlname_override;
		}

		public virtual IEnumerable<string> ControlNames()
		{
			if ((controlname != null) && (controlname.Length > 0))
			{
				yield return controlname;
			}
		}

		public virtual bool HasControlName(string ControlName)
		{
			return (controlname == ControlName);
		}


		/// <summary>
		/// Common for all Controls
		/// </summary>

		public bool hasattributes()
		{
			return (attributes.Count > 0);
		}

		public bool HasAttribute(string attr_name)
		{
			// Lower-casing makes lookup case-insensitive: "Class" and "class" are the same key.
			return attributes.ContainsKey(attr_name.ToLower());
		}

		public void AddAttribute(string attr_name, string attr_value)
		{
			// Dictionary.Add throws ArgumentException if the lower-cased key already exists;
			// SetAttribute overwrites instead.
			attributes.Add(attr_name.ToLower(), attr_value);
		}

		public void SetAttribute(string attr_name, string attr_value)
		{
			attributes[attr_name.ToLower()] = attr_value;
		}

		public void startHTMLTag(ref System.Text.StringBuilder sb)
		{
			sb.Append("<");
			// A non-empty override replaces the tag name only in the opening tag.
			if (tag_override.Length > 0)
			{
				sb.Append(tag_override);
			}
			else
			{
				sb.Append(tag);
			}
			if (controlname_override.Length > 0)
			{
				sb.Append(" name=\"");
				sb.Append(controlname_override);
				sb.Append("\"");
			}
			else
			{
				// controlname_override takes precedence; the plain name is written only when the
				// override is empty.
				if ((controlname != null) && (controlname != ""))
				{
					sb.Append(" name=\"");
					sb.Append(controlname);
					sb.Append("\"");
				}
			}
			// Omitted when metadata contains the exact, case-sensitive text "ReadOnly=True" or
			// "Multiple=True"; for example, "Edit;ReadOnly=True" writes no GxControlType.
			if ((metadata.Length > 0) && (metadata.IndexOf("ReadOnly=True") < 0) && (metadata.IndexOf("Multiple=True") < 0))
			{
				sb.Append(" GxControlType=\"");
				sb.Append(metadata);
				sb.Append("\"");
			}
			if (id.Length > 0)
			{
				sb.Append(" id=\"");
				sb.Append(id);
				sb.Append("\"");
			}
			if (repeatindex.Length > 0)
			{
				sb.Append(" repeatindex=\"");
				sb.Append(repeatindex);
				sb.Append("\"");
			}
			foreach (string key in attributes.Keys)
			{
				// Every key is written unless the flag is set and the key is "value".
				if (!DisablePasswordValueRendering || (key.ToLower() != "value"))
				{
					sb.Append(" ");
					sb.Append(key);
					sb.Append("=\"");
					sb.Append(attributes[key]);
					sb.Append("\"");
				}
			}
		}

		/// <summary>
		/// Takes direct child nodes that are, or contain at any depth, an element named "attribute"
		/// in any case, and pairs each child's own name with its inner XML.
		/// </summary>
		public static List<KeyValuePair<string, string>> XMLNodeAttributes(XmlNode tag)
		{
			List<KeyValuePair<string, string>> Results = new List<KeyValuePair<string, string>>();
			foreach (XmlNode attr_node in tag.ChildNodes)
			{
				if (IsAttribute(attr_node))
				{
					string node_value = attr_node.InnerXml;
					Results.Add(new KeyValuePair<string, string>(attr_node.Name, node_value));
				}
			};
			return Results;
		}

		protected static bool IsAttribute(XmlNode tag)
		{
			if (tag.NodeType == XmlNodeType.Element)
			{
				if (((string)(tag.Name)).ToLower() == "attribute")
				{
					return true;
				}
				else
				{
					// Recurses through all descendants, so a nested "attribute" element qualifies
					// its ancestor.
					foreach (XmlNode node in tag.ChildNodes)
					{
						if (IsAttribute(node))
							return true;
					}
					return false;
				}
			}
			return false;
		}

		public void Load(XmlNodeList node)
		{
		}

		public virtual void Process()
		{ }

		public virtual void GetHTML(ref StringBuilder sb)
		{
			// The base output is only the unterminated start tag; subclasses must add ">" or "/>".
			startHTMLTag(ref sb);
		}

		public virtual void GetInnerText(ref StringBuilder sb)
		{
			// innerXML is appended as given, with no escaping.
			if (innerXML.Length > 0)
			{
				sb.Append(innerXML);
			}
		}
	}
}
