/*
 * Turns a form's XML web-form document into HTML for the design preview. PreviewHtml caches the
 * wrapped output of HtmlBody, which calls GetHtmlBody; that method loads the preview object's
 * WebFormPart in preview mode and walks it with XmlFormToHtml. XmlFormToHtml works out each node's
 * attributes, skips hidden controls and picks markup by node name, recursing into children, and
 * every step appends to the same StringBuilder. When no style object is given, a regex pass then
 * adds file-based src attributes to img tags. Theme palette, preview palette, translator and
 * finished HTML are each built lazily and then reused.
 */
using Jalnora.Architecture.Common.Cache;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Services;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Types.Expressions;
using Jalnora.MsBuild.Hosting;
using Jalnora.Udm.Framework.Exceptions;
using DesignSystemOptions;
using ImportExport;
using LanviRa;
using LanviRa.PackageUtils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;

namespace LanviRa.Utils.Preview
{
    public partial class LanviRaPreviewProvider
    {
        /// <summary>
        /// Only m_previewHtml is cleared, so the next PreviewHtml read renders again. The palette
        /// and translator caches stay as they are.
        /// </summary>
        public void InvalidateCachedHtml()
        {
            m_previewHtml = null;
        }

        /// <summary>
        /// Loaded once. The separate loaded flag means a null result is cached too, so with no
        /// qualified name later reads return null without another model lookup.
        /// </summary>
        public ColorPalette ThemeColorPalette
        {
            get
            {
                if (!m_themeColorPaletteLoaded)
                {
                    // Model.Get returns a general model object; the cast throws
                    // InvalidCastException if the name resolves to anything other than a
                    // ColorPalette.
                    if (ThemeColorPaletteQualifiedName != null)
                        m_themeColorPalette = (ColorPalette)Model.Get(ThemeColorPaletteQualifiedName);
                    else
                        m_themeColorPalette = null;
                    m_themeColorPaletteLoaded = true;
                }

                return m_themeColorPalette;
            }
        }

        /// <summary>
        /// Built once and kept in m_PreviewColorPalette. With no theme palette it is a default
        /// instance. Otherwise it is the properties object stored under
        /// PreviewColorPalette.Constants.PropertiesKey for the theme palette's qualified name.
        /// </summary>
        PreviewColorPalette PreviewColorPalette
        {
            get
            {
                if (m_PreviewColorPalette == null)
                {
                    if (ThemeColorPalette == null)
                    {
                        m_PreviewColorPalette = new PreviewColorPalette();
                    }
                    else
                    {
                        m_PreviewColorPalette = (PreviewColorPalette)this.Model.GetPropertiesObjectInstance(new List<string>() { PreviewColorPalette.Constants.PropertiesKey }, ThemeColorPaletteQualifiedName);
                        // The properties object is then bound to the loaded theme palette, so
                        // preview colors come from that palette.
                        m_PreviewColorPalette.SetThemePalette(ThemeColorPalette);
                    }
                }

                return m_PreviewColorPalette;
            }
        }

        /// <summary>
        /// Assigns PreviewObject to itself, so whatever the PreviewObject setter does runs again
        /// for the same object.
        /// </summary>
        public void RefreshContents()
        {
            PreviewObject = PreviewObject;
        }

        /// <summary>
        /// Returns null either when there is no preview object (through the null-conditional) or
        /// when the parts lookup throws UdmException.
        /// </summary>
        public WebFormPart WebFormPart
        {
            get
            {
                try
                {
                    return PreviewObject?.Parts.Get<WebFormPart>();
                }
                catch (UdmException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Expects WebFormPart to be non-null, meaning a preview object with a web form part must
        /// be set before this is read.
        /// </summary>
        public XmlDocument WebFormDocument
        {
            get
            {
                return WebFormPart.GetXmlDocument(GetXmlOptions.Preview);
            }
        }

        /// <summary>
        /// Renders HtmlBody again and parses it as XML on every read. LoadXml throws XmlException
        /// if the generated markup is not well-formed XML.
        /// </summary>
        public XmlDocument HtmlBodyDocument
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(HtmlBody);
                return doc;
            }
        }

        /// <summary>
        /// Not cached: each read runs the full GetHtmlBody render using the provider's current
        /// style, color variant and sample web panel.
        /// </summary>
        public string HtmlBody
        {
            get { return GetHtmlBody(PreviewObject, this.StyleObject, StyleQualifiedName, this.ColorVariant, this.ObjectInContentPlaceHolder); }
        }

        /// <summary>
        /// Renders one object's form body. The sample web panel, if given, is shown inside content
        /// placeholders.
        /// </summary>
        public string GetHtmlBody(KBObject previewObject, StyleObject style, string styleName, string colorVariant, WebPanel sampleWebPanel)
        {
            // Both scoped caches exist only for this one render and are disposed when it returns
            // or throws.
            using (var scopedModelObjectCache = new ScopedModelObjectCache())
            using (var scopedValuesCache = new ScopedValuesCache())
            {
                // Reads the part straight from previewObject rather than through the WebFormPart
                // property, so a UdmException here is not caught.
                XmlDocument doc = previewObject.Parts.Get<WebFormPart>().GetXmlDocument(GetXmlOptions.Preview);
                // A failed form conversion comes back as a document whose text is this exact
                // message rather than as an exception. It is turned into an ApplicationException
                // so no empty preview is shown.
                if (doc.InnerText == "Internal Error, convertion of formId=1 returned null")
                    throw new ApplicationException("Error showing the preview");

                StringBuilder body = new StringBuilder();

                // The invisible-control list is computed once here and passed unchanged down the
                // whole recursion.
                XmlFormToHtml(doc.DocumentElement, previewObject.Parts.Get<VariablesPart>(), style, styleName, colorVariant, GetInvisibleControlNames(), sampleWebPanel, body);
                string html = body.ToString();

                // Only when no style object is given do img tags without a source get one from the
                // sample control values.
                if (style == null)
                {
                    // Matches a self-closing img tag whose id attribute comes before its class
                    // attribute, both with word-character values. For <img id="Logo"
                    // class="Image"/>, group 1 is <img id="Logo" class="Image", group 2 is Logo
                    // and group 3 is Image. The evaluator rebuilds the tag as group 1, then the
                    // src text, then "/>". Tags with class before id are left unchanged.
                    html = Regex.Replace(html, "(<img\\b[^<>]*?id=\\\"(\\w+)\\\"[^<>]*?class=\\\"(\\w+)\\\"[^<>]*?)/>",
                        (match) => match.Groups[1].Value + GetSrcHtmlAttribute(match.Groups[1].Value, match.Groups[2].Value, match.Groups[3].Value, styleName) + "/>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline);
                }
                return html;
            }
        }

        /// <summary>
        /// Returns the text to insert before "/&gt;": empty when no image file can be resolved,
        /// otherwise a leading-space src attribute with a file URL.
        /// </summary>
        private string GetSrcHtmlAttribute(string html, string controlName, string className, string styleName)
        {
            // Any occurrence of src= in the matched tag text counts, and the tag then keeps its
            // existing source.
            if (html.Contains("src="))
            {
                return string.Empty;
            }

            string file = PreviewControlValuesHelper.GetValue(controlName, className);
            string imageQualifiedName;
            string type;
            // A sample value resolves only if GetImageObjectNameByFileName finds an image for that
            // file name. The path then comes from GetImagePath for the style and the returned
            // type.
            if (file != null && GetImageObjectNameByFileName(file, out imageQualifiedName, out type))
            {
                file = GetImagePath(styleName, type);
            }
            else
            {
                file = null;
            }
            string attribute = file != null ? " src=\"file:///" + file.Replace("\\", "/") + "\"" : string.Empty;

            return attribute;
        }

        /// <summary>
        /// Caches the wrapped page until InvalidateCachedHtml clears it. HtmlBody itself re-renders
        /// on every read.
        /// </summary>
        public string PreviewHtml
        {
            get
            {
                if (m_previewHtml == null)
                {
                    m_previewHtml = WrapHtmlBody(HtmlBody);
                }
                return m_previewHtml;
            }
        }

        /// <summary>
        /// Created on first use from the design system's message language and the model, with
        /// ExportFile copied in at that moment. Setting null makes the next read build a fresh one.
        /// </summary>
        Translation CurrentTranslator
        {
            get
            {
                if (m_currentTranslator == null)
                {
                    m_currentTranslator = new Translation(DesignSystemDefinition.GetMessageLanguage(), Model) { ExportFile = ExportFile };
                }
                return m_currentTranslator;
            }
            set
            {
                m_currentTranslator = value;
            }
        }

        public string GetTranslation(string message)
        {
            return CurrentTranslator.Get(message);
        }

        /// <summary>
        /// Renders one XML node and, through the recursive calls, its subtree. ProcessAttributes
        /// fills htmlAttributes by ref and returns the attribute text. Each case below then appends
        /// markup for the node kind: opening tags without "&gt;" are completed by
        /// ProcessContainerNode, and the controls under gxFreeStyle, gxTab and user-control slots
        /// are handed back to this method.
        /// </summary>
        public virtual void XmlFormToHtml(XmlNode node, VariablesPart variables, StyleObject style, string styleName, string colorVariant, List<string> invisibleControlList, WebPanel sampleWebPanel, StringBuilder html)
        {
            AttributeValues htmlAttributes = new AttributeValues();
            htmlAttributes.Initialize(node.Name);

            // Must run before the skip checks, because controlName is only known once the
            // attributes have been processed.
            string attributes = ProcessAttributes(node, variables, style, styleName, invisibleControlList, ref htmlAttributes);

            // Returning here drops the node together with its whole subtree from the preview.
            if (HiddenControls.Contains(htmlAttributes.controlName))
            {
                return;
            }
            /* We have to exclude the pop-overs of user controls 'No Associated Web Component' */
            if (htmlAttributes.controlName != null
                && htmlAttributes.controlName.StartsWith("PopOver_"))
            {
                return;
            }

            switch (node.Name)
            {
                // The output depends on the attribute's control type. Types that no case lists
                // append nothing.
                case "gxAttribute":
                        switch (htmlAttributes.controlInput)
                        {
                            // Each control value's Key is the shown text (translated) and its
                            // Value the option value, and both are HTML-encoded. With null control
                            // values a placeholder option is written so the select is never empty.
                            case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.ComboBox:
                            case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox:
                                html.Append("<select" + attributes + ">");
                                if (htmlAttributes.controlValues != null)
                                {
                                    foreach (KeyValuePair<string, string> controlValue in htmlAttributes.controlValues.Data)
                                    {
                                        html.Append("<option value=\"" + WebUtility.HtmlEncode(controlValue.Value) + "\">");
                                        html.Append(WebUtility.HtmlEncode(GetTranslation(controlValue.Key)));
                                        html.Append("</option>");
                                    }
                                }
                                else
                                {
                                    html.Append("<option value=\"none\">");
                                    html.Append("Null controlvalues");
                                    html.Append("</option>");
                                }
                                html.Append("</select>");
                                break;
                            // One table row with a radio input per control value. With null
                            // control values the table is left empty.
                            case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.RadioButton:
                                html.Append("<table" + attributes + ">");
                                html.Append("<tbody>");
                                if (htmlAttributes.controlValues != null)
                                {
                                    foreach (KeyValuePair<string, string> controlValue in htmlAttributes.controlValues.Data)
                                    {
                                        html.Append("<tr>");
                                        html.Append("<td>");
                                        html.Append("<input type=\"radio\" value=\"" + WebUtility.HtmlEncode(controlValue.Value) + "\"/>");
                                        html.Append(WebUtility.HtmlEncode(GetTranslation(controlValue.Key)));
                                        html.Append("</td>");
                                        html.Append("</tr>");
                                    }
                                }
                                html.Append("</tbody>");
                                html.Append("</table>");
                                break;
                            // Read-only edits are rendered from the style object; editable ones
                            // use the attribute text and style name.
                            case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Edit:
                                if (htmlAttributes.readOnlyProp)
                                {
                                    GetReadonlyAttributeHtml(htmlAttributes, html, style);
                                }
                                else
                                {
                                    GetEditAttributeHtml(htmlAttributes, attributes, styleName, html);
                                }
                                break;

                            case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.CheckBox:
                                GetCheckBoxAttributeHtml(htmlAttributes, attributes, html, false);
                                break;
                            case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Image:
                                GetImageAttributeHtml(htmlAttributes, attributes, styleName, html, false, style);
                                break;
                        } 
                        break;

                case "gxButton":
                    GetButtonAttributeHtml(htmlAttributes, attributes, styleName, html);
                    break;
                // Checks run in order. An id of ApplicationName gives a link. Otherwise a parent
                // named container gives the context form. Otherwise a missing or empty Event
                // attribute gives plain text. Any remaining block is a link, for example one under
                // a div with Event="Click".
                case "gxTextBlock":
                    var idAttribute = node.Attributes["id"];
                    string target = idAttribute == null ? null : idAttribute.Value;

                    if (target == "ApplicationName")
                    {
                        GetLinkTextBlockHtml(htmlAttributes, attributes, html);
                    }
                    else if (node.ParentNode.Name == "container")
                    {
                        GetContextTextBlockHtml(htmlAttributes, attributes, html);
                    }
                    else if (node.Attributes["Event"] == null || string.IsNullOrEmpty(node.Attributes["Event"].Value))
                    {
                        GetTextBlockHtml(htmlAttributes, attributes, html);
                    }
                    else
                    {
                        GetLinkTextBlockHtml(htmlAttributes, attributes, html);
                    }
                    break;
                // The error viewer has no content at design time, so it shows as a labelled text
                // block.
                case "gxErrorViewer":
                    htmlAttributes.captionExpression = "Error viewer";
                    GetTextBlockHtml(htmlAttributes, attributes, html);
                    break;
                // Sample rows come from GetGridSampleHtml inside the standard-grid wrapper div.
                case "gxGrid":
                    html.Append("<div class=\"gx-grid gx-standard-grid\">");
                    html.Append("<table" + attributes + ">" + GetGridSampleHtml(node, variables, style, styleName, invisibleControlList, htmlAttributes) + "</table>");
                    html.Append("</div>");
                    break;
                // Shows four sample items. Every child control is rendered once per item, inside a
                // column div whose classes come from the xs, sm, md and lg column counts.
                case "gxFreeStyle":
                    html.Append("<div id=\"" + htmlAttributes.controlName + "\" class=\"gx-grid gx-responsive-grid gx-freestyle-grid\">");
                    Strings.CssClasses cssClasses_FreeStyleGrid = new Strings.CssClasses("FreeStyleGrid");
                    cssClasses_FreeStyleGrid.AddClass(htmlAttributes.itemClass);
                    html.Append("<div class=\"" + cssClasses_FreeStyleGrid.GetValueForWebFormProperty() + "\">");
                    html.Append("<div class =\"row\">");
                    for (int i = 0; i < 4; i++)
                    {
                        html.Append("<div class= \"" + GetResponsiveSizeString("xs", htmlAttributes.columnsXS) + " " + GetResponsiveSizeString("sm", htmlAttributes.columnsSM) + " " + GetResponsiveSizeString("md", htmlAttributes.columnsMD) + " " + GetResponsiveSizeString("lg", htmlAttributes.columnsLG) + "\">");
                        foreach (XmlNode elementChildNode in node.ChildNodes)
                        {
                            XmlFormToHtml(elementChildNode, variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, html);
                        }
                        html.AppendLine("</div>");
                    }
                    html.AppendLine("</div>");
                    html.Append("</div>");
                    html.Append("</div>");

                    break;
                // Without a sample panel a labelled placeholder box is shown. With one, the shared
                // SampleProvider is pointed at the panel, the sample components and the style
                // before its HTML is requested. Those settings stay on the provider after this
                // node.
                case "gxContentPlaceHolder":
                    if (sampleWebPanel == null)
                    {
                        htmlAttributes.captionExpression = "Content Placeholder";
                        attributes += " class=\"ContentPlaceholder\"";
                        GetTextBlockHtml(htmlAttributes, attributes, html);
                    }
                    else
                    {
                        html.Append("<div" + attributes + ">");
                        this.SampleProvider.PreviewObject = sampleWebPanel;
                        this.SampleProvider.m_sampleComponents = this.m_sampleComponents;
                        this.SampleProvider.StyleObject = style;
                        html.Append(SampleProvider.GetSampleHtml(sampleWebPanel, style, styleName, colorVariant));
                        html.Append("</div>");
                    }
                    break;
                // semanticContent, when set, replaces the tag name; for example "nav" opens <nav
                // instead of <div. The tag is left open and ProcessContainerNode receives the same
                // name to continue it.
                case "div":
                    string divName = htmlAttributes.semanticContent ?? node.Name;
                    html.Append("<" + divName);
                    html.Append(attributes);
                    ProcessContainerNode(divName, node, variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, html);
                    break;

                // The notifications component is shown as an image. Pop-over components add
                // nothing. Any other component is a labelled span showing only its name.
                case "gxWebComponent":
                    if (htmlAttributes.controlName == "NotificationsComponent")
                    {
                        GetImageHtml("TALTALINNotificationsActive", styleName, attributes, html);
                    }
                    else if (htmlAttributes.controlName.StartsWith("PopOver_"))
                    {
                        //Skip pop-overs of user controls 'No Associated Web Component'
                        return;
                    }
                    else
                    {
                        html.Append("<span " + attributes + ">");
                        html.Append("WC:" + htmlAttributes.controlName);
                        html.Append("</span>");
                    }
                    break;

                // The wrapper carries the combined Tab classes both as its class and in
                // data-gx-class.
                case "gxTab":
                    Strings.CssClasses cssClasses_Tab = new Strings.CssClasses("gx_usercontrol");
                    cssClasses_Tab.AddClass("Tab");
                    cssClasses_Tab.AddClass(htmlAttributes.itemClass);
                    html.Append("<div class=\"gx_usercontrol " + cssClasses_Tab.GetValueForWebFormProperty() + "\" data-gx-class=\"" + cssClasses_Tab.GetValueForWebFormProperty() + "\">");
                    html.Append("<ul class=\"nav nav-tabs\">");
                    // Counts items so that only the first title gets the active class.
                    int cont = 0;
                    // The XPath starts with ".//", so it searches only this tab's subtree; the
                    // titles and panels collected here are paired by the two loops only by
                    // position.
                    foreach (XmlNode tabTitle in node.SelectNodes(".//container[starts-with(@containerId, 'title')]"))
                    {
                        var classactive = (cont == 0 ? "active" : string.Empty);
                        html.Append("<li class=\"" + classactive + "\">");
                        XmlFormToHtml(tabTitle.SelectSingleNode("./gxTextBlock"), variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, html);
                        html.Append("</li>");
                        cont += 1;
                    }
                    html.Append("</ul>");
                    html.Append("<div class=\"tab-content\">");

                    // Reset so the first panel is marked active as well.
                    cont = 0;

                    // Same subtree search as the titles above; the first panel found gets
                    // "active", matching the first title, so both lists must come out in the same
                    // document order.
                    foreach (XmlNode tabPanel in node.SelectNodes(".//container[starts-with(@containerId, 'panel')]"))
                    {
                        var idactive = "tab-pane" + (cont == 0 ? " active" : string.Empty);
                        html.Append("<div class=\"" + idactive + "\">");
                        XmlFormToHtml(tabPanel.SelectSingleNode("./div"), variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, html);
                        html.Append("</div>");
                        cont += 1;
                    }
                    html.Append("</div>");
                    html.Append("</div>");
                    break;
                // The body tag also carries the color variant in a data attribute named after the
                // ColorVariant option. ProcessContainerNode then continues the tag with its
                // children.
                case "body":
                    html.Append("<" + node.Name);
                    html.Append(attributes);
                    html.Append(" gx-data-" + DesignSystemOptions.Definitions.ColorVariant.OptionName + "=\"" + colorVariant + "\"");
                    ProcessContainerNode(node.Name, node, variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, html);
                    break;
                // GeneratedAsImage gets the first chance to write the image. Only when it returns
                // false is a plain self-closing img written.
                case "img":
                    if (!GeneratedAsImage(htmlAttributes, styleName, attributes, html))
                    {
                        html.Append("<" + node.Name);
                        html.Append(attributes);
                        html.Append("/>");
                    }
                    break;
                case "#text":
                    html.Append("<span>");
                    // Text node data is HTML-encoded before it is appended.
                    html.Append(WebUtility.HtmlEncode(((XmlText)node).Data));
                    html.Append("</span>");
                    break;
                default:

                    // Names starting with "gx" are user controls, and the prefix is stripped, so
                    // gxK2BT_Component becomes K2BT_Component. If a control below is not found,
                    // nothing is appended for the node.
                    if (node.Name.StartsWith("gx"))
                    {
                        string controlName = node.Name.Substring(2);
                        if (controlName == "K2BT_ActionGroup")
                        {
                            UserControl userControl = UserControl.Get(Model, new QualifiedName("K2BT_ActionGroup"));
                            if (userControl != null)
                            {
                                // The control's screen template is used as raw text, with
                                // placeholders replaced and slots filled from the node's children.
                                string template = ((SourcePart)userControl.UserControlScreenTemplatePart).Source;

                                // The caption is escaped before translation, so the translation is
                                // looked up by the escaped text.
                                template = template.Replace("{{HeaderCaption}}", GetTranslation(SecurityElement.Escape(node.Attributes["HeaderCaption"]?.Value ?? string.Empty)));
                                template = template.Replace("{{HeaderImageURI}}", SecurityElement.Escape(node.Attributes["HeaderImageURI"]?.Value ?? string.Empty));

                                template = PopulateSlotsInUserControl(node, variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, template);

                                html.Append(template);
                                break;
                            }
                        }
                        else if (controlName == "K2BT_Component")
                        {
                            UserControl userControl = UserControl.Get(Model, new QualifiedName("K2BT_Component"));
                            if (userControl != null)
                            {
                                // The Component template is filled the same way, with an empty
                                // icon and a fixed subtitle class.
                                string template = ((SourcePart)userControl.UserControlScreenTemplatePart).Source;

                                template = template.Replace("{{Title}}", GetTranslation(SecurityElement.Escape(node.Attributes["Title"]?.Value ?? string.Empty)));
                                template = template.Replace("{{Icon}}", string.Empty);
                                template = template.Replace("{{TitleClass}}", "TextBlock_Subtitle");

                                template = PopulateSlotsInUserControl(node, variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, template);

                                // ShowBorders False is checked first and wins over Collapsible.
                                // Both branches re-parse the template as XML, so it must be
                                // well-formed with a single root, and OuterXml re-serializes it.
                                if (node.Attributes["ShowBorders"]?.Value == "False")
                                {
                                    //Remove card styles
                                    XmlDocument cardDoc = new XmlDocument();
                                    cardDoc.LoadXml(template);
                                    // The XPath matches only a class attribute exactly equal to
                                    // LanviRaTable_ComponentContainer, and clearing it removes the
                                    // card look.
                                    cardDoc.SelectSingleNode("//div[@class='LanviRaTable_ComponentContainer']").Attributes["class"].Value = "";
                                    template = cardDoc.OuterXml;
                                }
                                else if (node.Attributes["Collapsible"]?.Value == "True")
                                {
                                    //Add card styles
                                    XmlDocument cardDoc = new XmlDocument();
                                    cardDoc.LoadXml(template);
                                    XmlNode divCard = cardDoc.SelectSingleNode("//div[@class='LanviRaTable_ComponentContainer']");
                                    // Classes are appended. With Open="False" the value becomes
                                    // LanviRaTable_ComponentContainer K2BT_CollapsibleCard
                                    // K2BT_CollapsedCard.
                                    divCard.Attributes["class"].Value = divCard.Attributes["class"].Value + " K2BT_CollapsibleCard";
                                    if (node.Attributes["Open"]?.Value == "False")
                                    {
                                        divCard.Attributes["class"].Value = divCard.Attributes["class"].Value + " K2BT_CollapsedCard";
                                    }

                                    template = cardDoc.OuterXml;
                                }

                                html.Append(template);
                                break;
                            }
                        }
                        else if (controlName == "K2BT_ModalWindow")
                        {
                            //No UI
                            html.Append("<span style=\"display:none;\">" + controlName + "</span>");
                            break;
                        }
                        else if (controlName == "K2BT_ConfirmDialog")
                        {
                            //No UI
                            break;
                        }
                        else
                        {
                            // Other user controls are looked up by their stripped name, and the
                            // choice depends on DesignRender, compared case-insensitively. A .xsl
                            // render is transformed through WebUserRender, and a .html render uses
                            // RenderContent. Any other non-empty value is shown as an image, and
                            // an empty value gives an inline error message.
                            ControlDefinition userControlDef = GenexusBLServices.UserControlsManager.GetDefinition(Model, controlName);
                            if (userControlDef != null)
                            {
                                WebControl control = new WebControl(userControlDef);
                                if (!string.IsNullOrEmpty(userControlDef.DesignRender) && userControlDef.DesignRender.ToLower().EndsWith(".xsl"))
                                {
                                    htmlAttributes.captionExpression = new Jalnora.Genexus.Common.Parts.WebForm.WebUserRender(control).GetHTMLControl(userControlDef.Name, userControlDef.GetTransform());
                                }
                                else if (!string.IsNullOrEmpty(userControlDef.DesignRender) && userControlDef.DesignRender.ToLower().EndsWith(".html"))
                                {
                                    htmlAttributes.captionExpression = userControlDef.RenderContent();
                                }
                                else if (!string.IsNullOrEmpty(userControlDef.DesignRender))
                                {
                                    // The image path joins the definition directory and
                                    // DesignRender. If DesignRender is a rooted path, Path.Combine
                                    // returns it alone.
                                    htmlAttributes.captionExpression = "<span atomicselection =\"true\"><img src=\"" + Path.Combine(userControlDef.DefinitionDirectory, userControlDef.DesignRender) + "\" /></span>";
                                }
                                else
                                {
                                    htmlAttributes.captionExpression = "<span atomicselection=\"true\">Internal Error: User control '" + node.Name + "' doesn't have a Design Render</span>";
                                }
                                html.Append(htmlAttributes.captionExpression);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Any other element name is copied through with its attributes. It is
                        // self-closed when it has no children; otherwise ProcessContainerNode
                        // continues it.
                        html.Append("<" + node.Name);
                        html.Append(attributes);
                        if (node.ChildNodes.Count > 0)
                        {
                            ProcessContainerNode(node.Name, node, variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, html);
                        }
                        else
                        {
                            html.Append("/>");
                        }
                    }

                    break;
            }
        }
    }
}
