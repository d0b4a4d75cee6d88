/*
 * Renders form-definition XML into preview HTML. Slot elements in user-control markup are filled
 * with the HTML of matching form containers. Container nodes are wrapped so that their children
 * are rendered recursively through XmlFormToHtml into one shared StringBuilder. Each form node's
 * attributes are turned into an HTML attribute string, and the control metadata found along the
 * way is stored in an AttributeValues instance passed by reference. SetCaptionExpression reads the
 * controlName and captionExpression fields that ProcessAttributes fills, so it only gets
 * meaningful input after that call.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Layout;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Udm.Framework;
using static System.Net.WebUtility;
using Strings = Jalnora.Common.Helpers.Strings;
using ATT = Jalnora.Genexus.Common.Properties.ATT;
using KB = Jalnora.Genexus.Common.Properties.KB;
using Jalnora.Common.Properties;
using System.Web;
using System.Net;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Helpers;

#endregion using

namespace LanviRa.Utils.Preview
{
    public partial class LanviRaPreviewProvider
    {
        /// <summary>
        /// Parses the user-control markup in source, and for each slot element finds the first
        /// ./container child of node whose slotname equals the slot's name. It renders that
        /// container's first child with XmlFormToHtml into a fresh builder and swaps the result in
        /// for the slot. Slots with no matching container stay as they are. The serialized,
        /// modified document is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string PopulateSlotsInUserControl(XmlNode node, VariablesPart variables, StyleObject style, string styleName, string colorVariant, List<string> invisibleControlList, WebPanel sampleWebPanel, string source)
        {
            XmlDocument ucform = new XmlDocument();
            ucform.LoadXml(source);
            XmlNodeList slots = ucform.SelectNodes(".//slot");
            // The matches are copied into a list before the loop, so replacing slots in the
            // document does not disturb the enumeration of the live node list.
            foreach (XmlNode slot in (from XmlNode xn in slots
                                      select xn).ToList())
            {
                // Each slot must carry a name attribute; without one, Attributes["name"] is null
                // and this line throws.
                string slotName = slot.Attributes["name"].Value;
                XmlNode matchingContainer = (from XmlNode xn in node.SelectNodes("./container") where xn.Attributes["slotname"] != null && xn.Attributes["slotname"].Value == slotName select xn).FirstOrDefault();
                if (matchingContainer != null)
                {
                    // Only the container's first child is rendered; any further children of the
                    // matching container are not used here.
                    var container = matchingContainer.FirstChild;

                    StringBuilder sb = new StringBuilder();
                    XmlFormToHtml(container, variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, sb);
                    XmlDocument containerDoc = new XmlDocument();
                    // The rendered fragment must be well-formed XML with a single root element, or
                    // LoadXml throws.
                    containerDoc.LoadXml(sb.ToString());
                    // The rendered node belongs to containerDoc, so it has to be imported into the
                    // slot's document before ReplaceChild can accept it.
                    XmlNode importXn = slot.OwnerDocument.ImportNode(containerDoc.DocumentElement, true); //placing <container> XmlNode in source instead of <slot>
                    slot.ParentNode.ReplaceChild(importXn, slot);
                }
            }
            return ucform.OuterXml;
        }
        /// <summary>
        /// Builds a grid column class from a breakpoint name and a column count, for example size
        /// "md" and columns 3 give "col-md-4".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetResponsiveSizeString(string size, int columns)
        {
            return "col-" + size + "-" + GetResponsiveColumnSize(columns).ToString();
        }
        /// <summary>
        /// Divides the 12-unit grid by the column count with integer division. For example, 4
        /// columns give 3, 5 columns give 2 after truncation, more than 12 give 0, and 0 columns
        /// throws DivideByZeroException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetResponsiveColumnSize(int columns)
        {
            var size = 12 / columns;
            return size;
        }

        /// <summary>
        /// Expects the caller to have written an opening tag without its closing bracket: it
        /// appends "&gt;", then a marker comment, then every child rendered by XmlFormToHtml, then
        /// the closing tag named by tagName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessContainerNode(string tagName, XmlNode node, VariablesPart variables, StyleObject style, string styleName, string colorVariant, List<string> invisibleControlList, WebPanel sampleWebPanel, StringBuilder html)
        {
            html.AppendLine(">");
            html.Append("<!-- Comment included to correct preview render -->");
            // A table whose first child is not tbody is rebuilt so that all of its children sit
            // inside a new tbody. This rebuild changes the source XML node itself, so rendering
            // the same node again finds tbody first and skips it.
            if (node.Name == "table" && node.FirstChild != null && node.FirstChild.Name != "tbody")
            {
                XmlElement newTbody = node.OwnerDocument.CreateElement("tbody");
                foreach (XmlNode child in node.ChildNodes)
                {
                    // Clones are appended because appending the original children would move them
                    // out of node.ChildNodes while that list is being iterated.
                    newTbody.AppendChild(child.Clone());
                }
                // The attributes are parked on a scratch element because RemoveAll on an element
                // removes its attributes as well as its children.
                XmlElement tmp = node.OwnerDocument.CreateElement("tmp");
                foreach (XmlAttribute a in node.Attributes)
                {
                    tmp.SetAttribute(a.Name, a.Value);
                }
                node.RemoveAll();
                foreach (XmlAttribute a in tmp.Attributes)
                {
                    ((XmlElement)node).SetAttribute(a.Name, a.Value);
                }
                node.AppendChild(newTbody);
            }
            // Children are rendered in document order, each appending to the same html builder, so
            // the output follows the XML order.
            foreach (XmlNode n in node.ChildNodes)
            {
                XmlFormToHtml(n, variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, html);
            }
            
            html.AppendLine("</" + tagName + ">");
        }

        /// <summary>
        /// Replaces the caption of known controls with fixed sample values for the preview, then
        /// writes the caption. Empty captions become a comment, HTML captions are decoded, and all
        /// others are translated and escaped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCaptionExpression(StringBuilder html, AttributeValues attributeValues)
        {
            switch (attributeValues.controlName)
            {
                case "&UserAvatarSmall":
                    attributeValues.captionExpression = string.Empty;
                    break;
                case "UserInitialsTextBlockSmall":
                    attributeValues.captionExpression = "JD";
                    break;
                case "GridRecordCount":
                    // The translated text has its single-digit %n placeholders turned into {n}, so
                    // that the positional values "", 10, 1 and 4 fill indexes 0 to 3. For example,
                    // "%1 records" becomes "{1} records" and then "10 records".
                    attributeValues.captionExpression = GetTranslation("K2BT_RecordCountCaption").RegexReplace(@"%([0-9])", "{$1}").FormatWith("", 10, 1, 4);
                    break;
                case "CurrentPageTextBlock":
                    attributeValues.captionExpression = "1";
                    break;
                case "LastPageTextBlock":
                    attributeValues.captionExpression = "3";
                    break;
                case "NextPageTextBlock":
                    attributeValues.captionExpression = "2";
                    break;
                case "TALTALINPgmDesc":
                    // An existing caption on this control is kept; the sample text is used only
                    // when the caption is null or empty.
                    if (!string.IsNullOrEmpty(attributeValues.captionExpression))
                        break;
                    attributeValues.captionExpression = "Object description";
                    break;
            }
            // Only string.Empty takes this branch; a null caption falls through to the branches
            // below.
            if (attributeValues.captionExpression == string.Empty)
            {
                html.Append("<!-- Comment added to avoid problems with empty captions in previews -->");
            }
            else if (attributeValues.captionIsHtml)
            {
                // HTML-formatted captions are decoded and written as markup, so their tags reach
                // the preview.
                html.Append(HttpUtility.HtmlDecode(attributeValues.captionExpression));
            }
            else
            {
                // Plain captions go through GetTranslation and then SecurityElement.Escape, which
                // replaces <, >, &, quotes and apostrophes with XML entities.
                html.Append(SecurityElement.Escape(GetTranslation(attributeValues.captionExpression)));
            }
        }

        /// <summary>
        /// Starts the class list with "gx-attribute" and adds themeClass after it; the formatting
        /// of the result comes from Strings.CssClasses.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string AddStandardGXColumnClass(string themeClass)
        {
            Strings.CssClasses classes = new Strings.CssClasses("gx-attribute");
            classes.Add(themeClass);
            return classes.ToString();
        }

        /// <summary>
        /// Walks the node's attributes and routes each recognised name into a field of
        /// attributeValues. Unrecognised names are collected as pass-through HTML attributes. After
        /// the loop it emits id, class, style, size and then the pass-through attributes, each
        /// prefixed by a space. A node without attributes yields an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string ProcessAttributes(XmlNode node, VariablesPart variables, StyleObject style, string styleName, List<string> invisibleControlList, ref AttributeValues attributeValues)
        {
            StringBuilder attributes = new StringBuilder();
            if (node.Attributes != null)
            {
                // Holds the text-box width in characters. It is set by AttID and by a ColWidth in
                // chr units, so whichever of these attributes comes later in the node wins.
                int size = 0;
                StringBuilder otherAttributes = new StringBuilder();
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "class":
                        case "Class":
                        case "classref":
                            // The three class spellings are all merged into itemClass through
                            // ParseClasses rather than overwriting each other.
                            attributeValues.itemClass = ParseClasses(attributeValues.itemClass, attribute.Value, Model);
                            break;
                        case "ColumnClass":
                            // Column classes always start from the standard "gx-attribute" class
                            // before the attribute's own classes are merged in.
                            attributeValues.itemContainerClass = AddStandardGXColumnClass(attributeValues.itemContainerClass);
                            attributeValues.itemContainerClass = ParseClasses(attributeValues.itemContainerClass, attribute.Value, Model);
                            break;
                        case "id":
                        case "ControlName":
                        case "cellControlName":
                            // These names share one field, so the last one in attribute order
                            // wins; AttID and the custom properties below can overwrite it again.
                            attributeValues.controlName = attribute.Value;
                            break;
                        case "CaptionPosition":
                            // Enum.TryParse ignores case here, and on an unknown value it sets
                            // captionPosition to the enum's default rather than keeping the
                            // earlier value.
                            Enum.TryParse<CaptionPosition>(attribute.Value, true, out attributeValues.captionPosition);
                            break;
                        case "ColTitleExpression":
                        case "CaptionExpression":
                        case "captionexpression":
                            {
                                XmlDocument captionDoc = new XmlDocument();
                                // The attribute value is itself an XML document; a value that is
                                // not XML makes LoadXml throw.
                                captionDoc.LoadXml(attribute.Value);
                                string dynamicDescription = CheckCaptionExpressionIsDynamicDescription(captionDoc);
                                if (dynamicDescription != null)
                                {
                                    attributeValues.captionExpression = dynamicDescription;
                                }
                                else
                                {
                                    // When no dynamic description is found, the text of the first
                                    // Data element is used. An element's own Value is null, so the
                                    // caption normally comes from its first child text node.
                                    XmlNode dataNode = captionDoc.SelectSingleNode("//Data");
                                    if (dataNode != null)
                                    {
                                        if (dataNode.Value != null)
                                        {
                                            attributeValues.captionExpression = dataNode.Value;
                                        }
                                        else if (dataNode.FirstChild != null && dataNode.FirstChild.Value != null)
                                        {
                                            attributeValues.captionExpression = dataNode.FirstChild.Value;
                                        }
                                    }
                                }
                            }
                            break;
                        case "CaptionClass":
                            attributeValues.captionClass = ParseClasses(attributeValues.captionClass, attribute.Value, Model);
                            break;
                        case "GxFormat":
                            attributeValues.captionIsHtml = Strings.EqualsIgnoreCase(attribute.Value, "html");
                            break;
                        case "ColAttId":
                        case "AttID":
                            {
                                int id;
                                // A value such as "var:12" looks up variable 12 among the given
                                // variables, and the control is named "&" plus the variable name.
                                if (attribute.Value.StartsWith("var:", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    int.TryParse(attribute.Value.Substring(4), out id);
                                    Variable variable = Variables.GetById(id, variables);
                                    if (variable != null)
                                    {
                                        GetFieldInfo(variable, ref attributeValues);
                                        GetFieldControlInfo(variable, ref attributeValues);
                                        attributeValues.controlName = "&" + variable.Name;
                                    }
                                }
                                else
                                {
                                    // The first four characters are dropped from this form too. If
                                    // the rest is not a number, id stays 0 and the attribute
                                    // lookup runs with 0.
                                    int.TryParse(attribute.Value.Substring(4), out id);
                                    Jalnora.Genexus.Common.Objects.Attribute att = Jalnora.Genexus.Common.Objects.Attribute.Get(Model, id);
                                    if (att != null)
                                    {
                                        GetFieldInfo(att, ref attributeValues);
                                        GetFieldControlInfo(att, ref attributeValues);
                                        attributeValues.controlName = att.Name;
                                        attributeValues.defaultDescription = att.Description;
                                    }
                                }
                                // For example, a DATETIME with precision 8 and scale 5 gets size
                                // 13. For other types the precision is capped at the knowledge
                                // base's maximum web edit length, so precision 100 with a maximum
                                // of 80 gives 80.
                                if (attributeValues.itemDatatype == eDBType.DATETIME)
                                {
                                    size = attributeValues.itemPrecision + attributeValues.itemScale;
                                }
                                else
                                {
                                    size = Math.Min(attributeValues.itemPrecision, KB.GetWebMaximumEditLength(Context.ActiveKnowledgBase.Properties));
                                }
                                // Numeric, date and datetime fields are right-aligned in the
                                // preview style.
                                if (EnumUtils.IsNumericDataType(attributeValues.itemDatatype) || attributeValues.itemDatatype == eDBType.DATETIME || attributeValues.itemDatatype == eDBType.DATE)
                                {
                                    attributeValues.itemStyle = AddToStyle(attributeValues.itemStyle, "text-align", "right");
                                }
                            }
                            break;
                        case "data-abstract-form":
                        case "data-align-outer":
                        case "data-align-inner":
                            // Abstract-form and alignment markers add the "Section" class and are
                            // also kept as HTML attributes with their raw values.
                            attributeValues.itemClass = string.IsNullOrWhiteSpace(attributeValues.itemClass) ? "Section" : attributeValues.itemClass + " Section";
                            otherAttributes.Append(" " + attribute.Name + "=\"" + attribute.Value + "\"");
                            break;
                        case "ReadOnly":
                        case "ColReadOnly":
                            {
                                bool readOnly;
                                // A value that bool.TryParse rejects leaves readOnlyProp as it
                                // was.
                                if (bool.TryParse(attribute.Value, out readOnly))
                                {
                                    attributeValues.readOnlyProp = readOnly;
                                }
                            }
                            break;
                        case "multi_columns_xs":
                            {
                                int columns;
                                // The multi_columns cases keep the previous column count when the
                                // value is not an integer.
                                if (int.TryParse(attribute.Value, out columns))
                                {
                                    attributeValues.columnsXS = columns;
                                }
                            }
                            break;
                        case "multi_columns_sm":
                            {
                                int columns;
                                if (int.TryParse(attribute.Value, out columns))
                                {
                                    attributeValues.columnsSM = columns;
                                }
                            }
                            break;
                        case "multi_columns_md":
                            {
                                int columns;
                                if (int.TryParse(attribute.Value, out columns))
                                {
                                    attributeValues.columnsMD = columns;
                                }
                            }
                            break;
                        case "multi_columns_lg":
                            {
                                int columns;
                                if (int.TryParse(attribute.Value, out columns))
                                {
                                    attributeValues.columnsLG = columns;
                                }
                            }
                            break;
                        case "data-gxcontrol":
                        case "LayoutClass":
                        case "ReturnOnClick":
                        case "data-gx-att":
                        case "data-gx-image":
                        case "data-gx-base-lib":
                        case "invitemsg":
                        case "ColVisible":
                        case "ControlOrder":
                        case "ControlWhere":
                        case "MaxRows":
                        case "AllowSelection":
                        case "IsAbstractLayoutControl":
                        case "USE_DATEPICKER":
                            // These names are consumed and produce no HTML output.
                            break;
                        case "imagereference":
                            {
                                EntityKey key;
                                if (EntityKey.TryParse(attribute.Value, out key))
                                {
                                    Jalnora.Genexus.Common.Objects.Image image = KBObject.Get(Model, key) as Jalnora.Genexus.Common.Objects.Image;
                                    if (image != null)
                                    {
                                        string imagePath = GetImagePath(image, image.Name, style.KBObject, styleName);
                                        if (imagePath != null)
                                        {
                                            otherAttributes.Append(" src=\"file:///" + imagePath.Replace("\\", "/") + "\"");
                                        }
                                        otherAttributes.Append(" data-gx-imageobject=\"" + image.QualifiedName.ToString() + "\"");
                                    }
                                }
                            }
                            break;
                        case "ColWidth":
                        case "GxWidth":
                            {
                                // For example, "120" gives width 120 with unit px, and "30chr"
                                // (unit compared ignoring case) gives size 30 with no width style
                                // at all.
                                Match widthMatch = Regex.Match(attribute.Value, @"(\d+)(\w*)");
                                if (widthMatch.Success)
                                {
                                    int.TryParse(widthMatch.Groups[1].Value, out attributeValues.itemWidth);
                                    attributeValues.itemWidthUnit = widthMatch.Groups[2].Value;
                                    if (string.IsNullOrEmpty(attributeValues.itemWidthUnit))
                                    {
                                        attributeValues.itemWidthUnit = "px";
                                    }
                                    if (Strings.EqualsIgnoreCase(attributeValues.itemWidthUnit, "chr"))
                                    {
                                        size = attributeValues.itemWidth;
                                        attributeValues.itemWidth = 0;
                                        attributeValues.itemWidthUnit = string.Empty;
                                    }
                                    // The width style is written only for a nonzero width, so a
                                    // parsed width of 0 adds nothing.
                                    if (attributeValues.itemWidth != 0)
                                    {
                                        attributeValues.itemStyle = AddToStyle(attributeValues.itemStyle, "width", string.Format("{0}{1}", attributeValues.itemWidth, attributeValues.itemWidthUnit));
                                    }
                                }
                            }
                            break;
                        case "ColAutoResize":
                        case "AutoResize":
                            // Only the text "true", in any letter case, turns auto-resize on; any
                            // other value turns it off.
                            attributeValues.itemAutoResize = Strings.EqualsIgnoreCase(attribute.Value, "true");
                            break;
                        case "cellPadding":
                            attributeValues.cellPadding = attribute.Value;
                            break;
                        case "cellSpacing":
                            attributeValues.cellSpacing = attribute.Value;
                            break;
                        case "Event":
                        case "eventGX":
                            attributeValues.onClickEvent = attribute.Value;
                            break;
                        case "PATTERN_ELEMENT_CUSTOM_PROPERTIES":
                            {
                                WebFormAttributes.Custom customProperties = new WebFormAttributes.Custom(attribute.Value);
                                foreach (KeyValuePair<string, string> property in customProperties.Values)
                                {
                                    // A ControlName entry in the custom properties overrides
                                    // whichever control name was set earlier.
                                    if (property.Key == "ControlName")
                                    {
                                        attributeValues.controlName = property.Value;
                                    }
                                }
                            }
                            break;
                        case "title":
                            // Titles are translated before being HTML-encoded, unlike the default
                            // case, which encodes the raw value.
                            otherAttributes.Append(" " + attribute.Name + "=\"" + WebUtility.HtmlEncode(GetTranslation(attribute.Value)) + "\"");
                            break;
                        case "SemanticContent":
                            attributeValues.semanticContent = attribute.Value;
                            break;
                        default:
                            // Any other attribute is passed through under its own name with an
                            // HTML-encoded value.
                            otherAttributes.Append(" " + attribute.Name + "=\"" + WebUtility.HtmlEncode(attribute.Value) + "\"");
                            break;
                    }
                }
                // This check runs after the loop, so it uses the final control name from all the
                // attributes.
                if (invisibleControlList.Contains(attributeValues.controlName))
                {
                    attributeValues.Visible = false;
                }
                if (attributeValues.cellPadding != null)
                {
                    attributes.Append(" cellpadding=\"" + WebUtility.HtmlEncode(attributeValues.cellPadding) + "\"");
                }
                if (attributeValues.cellSpacing != null)
                {
                    attributes.Append(" cellspacing=\"" + WebUtility.HtmlEncode(attributeValues.cellSpacing) + "\"");
                }
                // The control name becomes the HTML id, which is what the invisible-control list
                // and the sample captions key on.
                if (attributeValues.controlName != null)
                {
                    attributes.Append(" id=\"" + WebUtility.HtmlEncode(attributeValues.controlName) + "\"");
                }
                // The notifications control gets extra classes added to itemClass before the class
                // attribute is written.
                if (attributeValues.controlName == "NotificationsComponent")
                {
                    attributeValues.itemClass = ParseClasses(attributeValues.itemClass, "Image_Action K2BT_NotificationToggle", Model);
                }
                if (attributeValues.itemClass != string.Empty)
                {
                    // The class suffix depends on the node type. Edit-type attributes and columns
                    // get "form-control", tables get "gx-tab-spacing-fix-2", and buttons get "btn
                    // btn-default".
                    if ((node.Name == "gxAttribute" || node.Name == "gxColumn") && attributeValues.controlInput == ATT.ControlType_Enum.Edit)
                    {
                        attributes.Append(" class=\"" + attributeValues.itemClass + " form-control\"");
                    }
                    else if (node.Name == "table")
                    {
                        attributes.Append(" class=\"" + attributeValues.itemClass + " gx-tab-spacing-fix-2\"");
                    }
                    else if (node.Name == "gxButton")
                    {
                        attributes.Append(" class=\"" + attributeValues.itemClass + " btn btn-default\"");
                    }
                    else
                    {
                        attributes.Append(" class=\"" + attributeValues.itemClass + "\"");
                    }
                }
                // Hidden controls keep their own style and get display:none appended. For example,
                // "width:120px" becomes "width:120px;display:none;".
                if (!attributeValues.Visible)
                {
                    attributeValues.itemStyle = (attributeValues.itemStyle ?? string.Empty) + ";display:none;";
                }
                if (attributeValues.itemStyle != null)
                {
                    attributes.Append(" style=\"" + attributeValues.itemStyle + "\"");
                }
                // Combo boxes always get size 1 and list boxes get their height in lines;
                // otherwise the character size computed above is written only when it is nonzero.
                if (attributeValues.controlInput == ATT.ControlType_Enum.ComboBox)
                {
                    attributes.Append(" size=\"1\"");
                }
                else if (attributeValues.controlInput == ATT.ControlType_Enum.ListBox)
                {
                    attributes.Append(string.Format(" size=\"{0}\"", attributeValues.itemHeightInLines));
                }
                else if (size != 0)
                {
                    attributes.Append(string.Format(" size=\"{0}\"", size));
                }
                // Pass-through attributes come last, after the attributes built here.
                if (otherAttributes.Length > 0)
                {
                    attributes.Append(otherAttributes.ToString());
                }
            }
            return attributes.ToString();
        }
    }
}
