/*
 * Reads and writes named properties on HTML tags, and keeps a set of custom name/value properties
 * stored as XML. Property wraps an HTMLTag with an ordered list of alias keywords, so Caption and
 * Event can find a value stored under any of several names. When a value is written back, it goes
 * to the alias already in use. Custom turns a Properties/Property/Name/Value XML string into a
 * dictionary the first time it is needed, lets callers read and change entries, and writes the
 * current entries back in the same shape. IsEnterEvent compares an event name to "Enter", and the
 * match is case-sensitive.
 */
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Jalnora.Common.Framework.Polymorphism;
using Jalnora.Common.Diagnostics;
using Jalnora.Patterns.WebPanel;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.BL.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.UI.Framework.Composition;
using Jalnora.Architecture.Language.Parser.Sdts;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.UI;
using Jalnora.Genexus.Common.Objects;
using Microsoft.Web.Administration;
using Jalnora.Architecture.Common.Objects.Properties;
using Jalnora.Architecture.Common.Helpers;
namespace LanviRa.Utils
{
	public class CommonProperties
	{
		public const string EnterEventName = "Enter";

		public static bool IsEnterEvent(string EventName)
		{
			return EventName == EnterEventName;
		}

		/// <summary>
		/// Holds the tag and the keyword array as object and casts them back in each accessor, so
		/// the constructor's types are what keep those casts valid.
		/// </summary>
		internal class Property
		{
			private readonly object m_tag;

			private readonly object m_keywords;

			internal Property(HTMLTag tag, string[] keywords)
			{
				m_tag = tag;
				m_keywords = keywords;
			}

			public string Value
			{
				// Returns the value of the first alias, in list order, whose lookup is non-null,
				// or null if none has one; a Caption with only "CaptionExpression" set returns
				// that value.
				get
				{
					string[] array = (string[])m_keywords;
					for (int i = 0; i < array.Length; i++)
					{
						string text = array[i];
						object obj = ((HTMLTag)m_tag).GetProperty<string>(text);
						if (obj != null)
						{
							return ((HTMLTag)m_tag).GetProperty<string>(text);
						}
					}
					return null;
				}
				// Overwrites the first alias that already holds a value; if none does, the value
				// is added under the first alias, so a fresh Caption stores it as "caption".
				set
				{
					string[] array = (string[])m_keywords;
					for (int j = 0; j < array.Length; j++)
					{
						string text = array[j];
						if (((HTMLTag)m_tag).GetProperty<string>(text) != null)
						{
							((HTMLTag)m_tag).AddProperty<string>(text, value);
							return;
						}
					}
					((HTMLTag)m_tag).AddProperty<string>((string)((object[])m_keywords)[0], value);
				}
			}
		}

		internal class Caption : Property
		{
			internal Caption(HTMLTag tag)
				: base(tag, new string[2]
				{
					"caption",
					"CaptionExpression"
				})
			{
			}

			internal Caption(HTMLTag tag, string name)
				: base(tag, new string[1]
				{
					name
				})
			{
			}
		}

		internal class Event : Property
		{
			/// <summary>
			/// PropertyName is tried before the shared fallbacks "onClickEvent" and then "Event".
			/// </summary>
			internal Event(HTMLTag tag, string PropertyName)
				: base(tag, new string[3]
				{
					PropertyName,
					"onClickEvent",
					"Event"
				})
			{
			}

			internal Event(HTMLTag tag)
				: base(tag, new string[2]
				{
					"onClickEvent",
					"Event"
				})
			{
			}
		}
	}
	public class WebFormAttributes
	{
		public class Custom
		{
			public const string Name = "PATTERN_ELEMENT_CUSTOM_PROPERTIES";

			private readonly string m_stringvalues;

			/// <summary>
			/// Stays null until ValuesDictionary is first read, then caches every later read and
			/// edit.
			/// </summary>
			private Dictionary<string, string> m_values;

			/// <summary>
			/// Parses m_stringvalues only once; after that the cached dictionary is the source of
			/// truth. An XmlException from LoadXml is swallowed rather than passed on. Property
			/// nodes lacking Name or Value are skipped, and a repeated Name makes Add throw.
			/// </summary>
			private Dictionary<string, string> ValuesDictionary
			{
				get
				{
					if (m_values == null)
					{
						m_values = new Dictionary<string, string>();
						if (m_stringvalues != null)
						{
							XmlDocument xmlDocument = new XmlDocument();
							try
							{
								xmlDocument.LoadXml(m_stringvalues);
							}
							catch (XmlException)
							{
							}
							XmlNodeList xmlNodeList = xmlDocument.SelectNodes("//Property");
							{
								foreach (XmlNode item in xmlNodeList)
								{
									XmlNode xmlNode = item.SelectSingleNode("./Name");
									if (xmlNode != null)
									{
										XmlNode xmlNode2 = item.SelectSingleNode("./Value");
										if (xmlNode2 != null)
										{
											m_values.Add(xmlNode.InnerText, xmlNode2.InnerText);
										}
									}
								}
								return m_values;
							}
						}
						return m_values;
					}
					return m_values;
				}
			}

			public IEnumerable<KeyValuePair<string, string>> Values
			{
				get
				{
					return ValuesDictionary;
				}
			}

			/// <summary>
			/// With no string the dictionary starts empty.
			/// </summary>
			public Custom()
			{
			}

			public Custom(string stringValues)
				: this()
			{
				m_stringvalues = stringValues;
			}

			public bool HasProperty(string propertyName)
			{
				return ValuesDictionary.ContainsKey(propertyName);
			}

			public bool HasPropertyWithValue(string propertyName, string propertyValue)
			{
				if (ValuesDictionary.ContainsKey(propertyName))
				{
					return ValuesDictionary[propertyName] == propertyValue;
				}
				return false;
			}

			/// <summary>
			/// Changes only the in-memory dictionary; GetXmlString or GetXml must be called to get
			/// text that includes the change.
			/// </summary>
			public void SetProperty(string propertyName, string propertyValue)
			{
				if (HasProperty(propertyName))
				{
					ValuesDictionary[propertyName] = propertyValue;
				}
				else
				{
					ValuesDictionary.Add(propertyName, propertyValue);
				}
			}

			/// <summary>
			/// Writes entries in the dictionary's enumeration order, and passes each value through
			/// SecurityElement.Escape so characters such as &lt; or &amp; come back intact when the
			/// text is parsed again by Custom.
			/// </summary>
			public string GetXmlString()
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append("<Properties>");
				using (IEnumerator<KeyValuePair<string, string>> enumerator = Values.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						KeyValuePair<string, string> current = enumerator.Current;
						stringBuilder.Append("<Property>");
						stringBuilder.Append("<Name>");
						stringBuilder.Append(current.Key);
						stringBuilder.Append("</Name>");
						stringBuilder.Append("<Value>");
						stringBuilder.Append(System.Security.SecurityElement.Escape(current.Value));
						stringBuilder.Append("</Value>");
						stringBuilder.Append("</Property>");
					}
				}
				stringBuilder.Append("</Properties>");
				return stringBuilder.ToString();
			}

			/// <summary>
			/// Builds the XML text again on each call and returns the Properties element, which is
			/// the first child because no XML declaration is written.
			/// </summary>
			public XmlNode GetXml()
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(GetXmlString());
				return xmlDocument.FirstChild;
			}
		}
	}
}
