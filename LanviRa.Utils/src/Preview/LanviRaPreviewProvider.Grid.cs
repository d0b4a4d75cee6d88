/*
 * Builds an HTML preview of a grid: a header row of column captions followed by sample body rows.
 * GetGridSampleHtml walks the grid node's child column nodes and reuses one AttributeValues,
 * re-initialized and filled by ProcessAttributes for each column, to emit header cells. GetRowHtml
 * then builds one odd and one even row from the same columns. Columns matching an action group
 * become overflow menus, while the rest go through AppendGridRecord, which picks checkbox, image,
 * editable or read-only markup. Helpers also resolve token XML caption expressions to attribute
 * property values, and two virtual hooks return empty defaults that derived classes may override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Genexus.Common;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Textblocks;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Packages.Patterns;
namespace LanviRa.Utils.Preview
{
    public partial class LanviRaPreviewProvider
    {
        /// <summary>
        /// Finds the first Tokens/Token whose Type text equals type and returns the text of that
        /// token's Data child. Returns null when no token has that type or the token has no Data
        /// element.
        /// </summary>
        private string GetDataValueFromType(XmlDocument tokenDocument, string type)
        {
            var typeNode = tokenDocument.SelectSingleNode(string.Concat(@"Tokens/Token/Type[text()=""", type, @"""]"));
            if (typeNode == null)
                return null;
            var data = typeNode.ParentNode.SelectSingleNode("Data");
            if (data == null)
                return null;
            return data.SelectSingleNode("text()").Value;
        }

        /// <summary>
        /// Reads the "Attribute" token as a numeric attribute id, loads that attribute from Model,
        /// and returns the value of the property named by the "Property" token as a string. For
        /// example, tokens Attribute=42 and Property=Description yield attribute 42's Description
        /// value. Returns null when the token is missing, is not an integer, or no attribute has
        /// that id.
        /// </summary>
        private string CheckCaptionExpressionIsDynamicDescription(XmlDocument xmlExpression)
        {
            var attributeName = GetDataValueFromType(xmlExpression, "Attribute");
            int fieldId;
            if (attributeName != null && int.TryParse(attributeName, out fieldId))
            {
                var field = Attribute.Get(Model, fieldId);
                if (field != null)
                {
                    var propertyName = GetDataValueFromType(xmlExpression, "Property");
                    return (string)field.GetPropertyValue(propertyName);
                }
            }
            return null;
        }

        /// <summary>
        /// Copies the field's type, length and decimals into the item datatype, precision and
        /// scale; GetValueForField later chooses its sample text from itemDatatype.
        /// </summary>
        private void GetFieldInfo(ITypedObject field, ref AttributeValues attributeValues)
        {
            attributeValues.itemDatatype = field.Type;
            attributeValues.itemPrecision = field.Length;
            attributeValues.itemScale = field.Decimals;
        }

        private void GetFieldControlInfo(PropertiesObject field, ref AttributeValues attributeValues)
        {
            attributeValues.itemColumns = field.GetPropertyValue<int>("ColCount");
            attributeValues.controlValues = field.GetPropertyValue<CT_GXTXVAL_type>("CTVALUES");
            attributeValues.controlInput = field.GetPropertyValue<ATT.ControlType_Enum>("CTINPUT");
            attributeValues.itemRows = field.GetPropertyValue<int>("RowCount");
            // Preview cells are always one line high, whatever the field's properties say.
            attributeValues.itemHeightInLines = 1; //Hardcoded rule
        }

        /// <summary>
        /// Returns only the thead and tbody contents; the caller supplies the table element. Action
        /// groups are looked up by the grid node's ControlName attribute, and
        /// gridAttributesValues.itemClass is the base for the Odd/Even row classes.
        /// </summary>
        private string GetGridSampleHtml(XmlNode xmlNode, VariablesPart variables, StyleObject style, string styleName, List<string> invisibleControlList, AttributeValues gridAttributesValues)
        {

            var html = new StringBuilder();
            AttributeValues attributesValues = new AttributeValues();
            var actionGroups = GetActionGroupsForGrid(xmlNode.Attributes["ControlName"].Value);

            html.AppendLine("<thead>");
            html.AppendLine("<tr>");
            bool hasInlineEdition = false;
            // Header pass; it also sets hasInlineEdition, so it has to finish before any body row
            // is built.
            foreach (XmlNode child in xmlNode.ChildNodes)//first rows with captions
            {
                // A column is shown only when it has no ColVisible attribute or the value is
                // exactly "True". Any other value, including an expression, hides the column here
                // and in GetRowHtml, which applies the same test so cells line up with headers.
                if (child.Attributes["ColVisible"] == null //To evaluate ColVisible expressions
                  || child.Attributes["ColVisible"].Value == "True")
                {
                    attributesValues.Initialize(child.Name);
                    html.Append("<th");
                    // Set after Initialize, so the reset cannot clear it, and before
                    // ProcessAttributes runs on this column.
                    attributesValues.itemContainerClass = "gx-tab-padding-fix-1";

                    ProcessAttributes(child, variables, style, styleName, invisibleControlList, ref attributesValues);
                    var controlName = attributesValues.controlName;
                    var classes = attributesValues.itemContainerClass;

                    // Action group columns lose the K2BT_InvisibleColumn class and gain
                    // Grid_WorkWithTitle, e.g. "A K2BT_InvisibleColumn" becomes "A
                    // Grid_WorkWithTitle".
                    if (actionGroups.Any(x => x.id == controlName))
                        classes = attributesValues.itemContainerClass.Replace("K2BT_InvisibleColumn", "") + " Grid_WorkWithTitle";

                    // One inline-edit variable in any column is enough to switch the whole grid
                    // into inline-edition mode for the body rows.
                    if (IsInlineEditVariable(attributesValues))
                        hasInlineEdition = true;

                    if (classes != string.Empty)
                        html.Append(" class=\"" + classes + "\"");
                    // A width of 120 with unit "px" adds the value "120px" under the width key of
                    // the item style.
                    if (attributesValues.itemWidth != 0)
                        attributesValues.itemStyle = AddToStyle(attributesValues.itemStyle, "width", string.Format("{0}{1}", attributesValues.itemWidth, attributesValues.itemWidthUnit));
                    if (!string.IsNullOrWhiteSpace(attributesValues.itemStyle))
                        html.Append(" style=\"" + attributesValues.itemStyle + "\"");
                    html.AppendLine(" nowrap=\"\">");
                    html.Append("<span>");
                    html.Append(attributesValues.captionExpression);
                    html.Append("</span>");
                    html.AppendLine("</th>");
                }
            }
            html.AppendLine("</tr>");
            html.AppendLine("</thead>");
            html.AppendLine("<tbody>");

            // A grid itemClass of "Grid" gives odd rows the class "GridOdd" and even rows
            // "GridEven"; with no itemClass the rows get no class.
            var oddRowItems = new StringBuilder();
            oddRowItems.Append("<tr");
            if (!string.IsNullOrEmpty(gridAttributesValues.itemClass))
            {
                oddRowItems.Append(" class=\"" + gridAttributesValues.itemClass + "Odd\"");
            }
            oddRowItems.AppendLine(">");
            // selectValues is true for the odd row and false for the even row; it is passed down
            // to checkbox rendering.
            oddRowItems.Append(GetRowHtml(xmlNode, variables, style, styleName, invisibleControlList, ref attributesValues, true, hasInlineEdition, actionGroups));
            oddRowItems.AppendLine("</tr>");

            var evenRowItems = new StringBuilder();
            evenRowItems.Append("<tr");
            if (!string.IsNullOrEmpty(gridAttributesValues.itemClass))
            {
                evenRowItems.Append(" class=\"" + gridAttributesValues.itemClass + "Even\"");
            }
            evenRowItems.AppendLine(">");
            evenRowItems.Append(GetRowHtml(xmlNode, variables, style, styleName, invisibleControlList, ref attributesValues, false, hasInlineEdition, actionGroups));
            evenRowItems.AppendLine("</tr>");
            // Each row is built once and appended twice, giving four body rows: odd, even, odd,
            // even.
            for (int i = 0; i < 2; i++)
            {
                html.Append(oddRowItems);
                html.Append(evenRowItems);
            }
            html.AppendLine("</tbody>");
            return html.ToString();
        }

        /// <summary>
        /// The default has no action groups, so every visible column is rendered through
        /// AppendGridRecord.
        /// </summary>
        protected virtual IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
        {
            return Enumerable.Empty<ActionGroupPreviewMetadata>();
        }


        /// <summary>
        /// The default reports no invisible controls.
        /// </summary>
        protected virtual List<string> GetInvisibleControlNames()
        {
            return new List<string>();
        }

        /// <summary>
        /// Emits one td per visible column, in header order. attributeValues is passed by ref and
        /// re-initialized per column, so after the call it holds the last column's values.
        /// </summary>
        private StringBuilder GetRowHtml(XmlNode xmlNode, VariablesPart variables, StyleObject style, string styleName, List<string> invisibleControlList, ref AttributeValues attributeValues, bool selectValues, bool hasInlineEdition, IEnumerable<ActionGroupPreviewMetadata> actionGroups)
        {

            var rowHtml = new StringBuilder();
            foreach (XmlNode child in xmlNode.ChildNodes)
            {
                if (child.Attributes["ColVisible"] == null //To evaluate ColVisible expressions
                  || child.Attributes["ColVisible"].Value == "True")
                {
                    attributeValues.Initialize(child.Name);
                    var attsString = ProcessAttributes(child, variables, style, styleName, invisibleControlList, ref attributeValues);
                    var controlName = attributeValues.controlName;
                    var classes = attributeValues.itemContainerClass;

                    // Unlike the header, body cells of action group columns only drop
                    // K2BT_InvisibleColumn and get no extra class.
                    if (actionGroups.Any(x => x.id == controlName))
                        classes = attributeValues.itemContainerClass.Replace("K2BT_InvisibleColumn", "");

                    rowHtml.Append("<td");
                    if (classes != string.Empty)
                        rowHtml.Append(" class=\"" + classes + "\"");
                    if (attributeValues.itemWidth != 0)
                        attributeValues.itemStyle = AddToStyle(attributeValues.itemStyle, "width", string.Format("{0}{1}", attributeValues.itemWidth, attributeValues.itemWidthUnit));
                    if (!string.IsNullOrWhiteSpace(attributeValues.itemStyle))
                        rowHtml.Append(" style=\"" + attributeValues.itemStyle + "\"");
                    rowHtml.Append(">");

                    // Action group cells show a toggle with the translated group caption, then
                    // each item's caption as given, without translation.
                    if (actionGroups.Any(x => x.id == controlName))
                    {
                        var targetActionGroup = actionGroups.FirstOrDefault(x => x.id == controlName);
                        if (targetActionGroup != null)//safety
                        {
                            rowHtml.Append("<div class=\"K2BT_OverflowActionsCellContainer\">");
                            rowHtml.Append("<span class=\"K2BT_OverflowActionsToggleText\"><a>" + GetTranslation(targetActionGroup.Caption) + "</a></span>");
                            rowHtml.Append("<div class=\"K2BT_OverflowActionsContainer\" style=\"\">");
                            foreach (var item in targetActionGroup.Items)
                            {
                                rowHtml.Append("<span class=\"K2BT_OverflowMenuAction\">" + item.Caption + "</span>");
                            }
                            rowHtml.Append("</div>");
                            rowHtml.Append("</div>");
                        }
                    }
                    else
                        AppendGridRecord(styleName, attributeValues, selectValues, rowHtml, attsString, hasInlineEdition, style);

                    rowHtml.AppendLine("</td>");
                }
            }
            return rowHtml;
        }

        /// <summary>
        /// Writes the contents of one cell; the caller has already opened the td and closes it
        /// afterwards. In inline-edition grids, &amp;Update and &amp;Delete columns return early
        /// and are left empty.
        /// </summary>
        private void AppendGridRecord(string styleName, AttributeValues attributeValues, bool selectValues, StringBuilder rowHtml, string attsString, bool hasInlineEdition, StyleObject style)
        {
            if (hasInlineEdition && IsStandardGridAction(attributeValues))
                return;
            var controlInput = attributeValues.controlInput;
            // Checkbox and Image inputs use their own renderers. Any other input is editable when
            // the control is an inline-edit variable and read-only otherwise.
            switch (controlInput)
            {
                case ATT.ControlType_Enum.CheckBox:
                    GetCheckBoxAttributeHtml(attributeValues, attsString, rowHtml, selectValues);
                    return;
                case ATT.ControlType_Enum.Image:
                    GetImageAttributeHtml(attributeValues, attsString, styleName, rowHtml, true, style);
                    return;
                default:
                    if (IsInlineEditVariable(attributeValues))
                        GetEditAttributeHtml(attributeValues, attsString, styleName, rowHtml);
                    else
                        GetReadonlyAttributeHtml(attributeValues, rowHtml, style);
                    return;
            }
        }

        private bool IsStandardGridAction(AttributeValues attributeValues)
        {
            // This is a substring test, so any control name containing "&Update" or "&Delete",
            // such as "&UpdateAll", counts.
            return attributeValues.controlName.Contains("&Update") || attributeValues.controlName.Contains("&Delete");
        }

        private bool IsInlineEditVariable(AttributeValues attributeValues)
        {
            // "&Name_InGridVariable" qualifies, while "&Name" or "Name_InGridVariable" do not.
            return attributeValues.controlName.StartsWith("&") && attributeValues.controlName.EndsWith("_InGridVariable");
        }

        /// <summary>
        /// The datatype checks come first, so a numeric column always shows "99" even if it has a
        /// caption. Otherwise a caption "Customer" gives "Customer value", then the default
        /// description is tried, then the bare control name, and finally an empty string.
        /// </summary>
        private string GetValueForField(AttributeValues attributeValues)
        {
            if (attributeValues.itemDatatype == eDBType.DATE)
                return "12/25/2019";
            if (attributeValues.itemDatatype == eDBType.DATETIME)
                return "12/25/2019 12 AM";
            if (attributeValues.itemDatatype == eDBType.NUMERIC)
                return "99";
            if (!string.IsNullOrWhiteSpace(attributeValues.captionExpression))
                return attributeValues.captionExpression + " value";
            if (!string.IsNullOrWhiteSpace(attributeValues.defaultDescription))
                return attributeValues.defaultDescription + " value";
            if (!string.IsNullOrWhiteSpace(attributeValues.controlName))
                return attributeValues.controlName;
            return string.Empty;
        }
        /// <summary>
        /// Renders a static value in a span. When itemClass is set, the span gets the style's color
        /// class followed directly by the inline CSS from GetColorCSSStyle. Invisible controls stay
        /// in the markup but are hidden with display:none.
        /// </summary>
        private void GetReadonlyAttributeHtml(AttributeValues attributeValues, StringBuilder rowHtml, StyleObject style)
        {
            rowHtml.Append("<p class=\"form-control-static\">");
            rowHtml.Append("<span");
            if (!string.IsNullOrWhiteSpace(attributeValues.itemClass))
                rowHtml.Append(" class=\"" + style.GetColorStyleClass(attributeValues.itemClass) + "\"" + style.GetColorCSSStyle(attributeValues.itemClass));

            if (!string.IsNullOrWhiteSpace(attributeValues.controlName))
                rowHtml.Append($" id=\"{attributeValues.controlName}\"");

            if (!attributeValues.Visible)
                rowHtml.Append(" style=\"display:none;\"");

            rowHtml.Append(">");
            // Inline save and cancel controls are shown as links with translated captions instead
            // of sample values.
            if (IsInlineEditActon(attributeValues.controlName))
                rowHtml.Append($"<a href=\"#\">{GetInlineEditActionCaption(attributeValues.controlName)}</a>");
            else
                rowHtml.Append(GetValueForField(attributeValues));
            rowHtml.Append("</span>");
            rowHtml.Append("</p>");
        }

        private bool IsInlineEditActon(string controlName)
        {
            return controlName.Contains("&LanviRa_InlineSave") || controlName.Contains("&LanviRa_InlineCancel");
        }

        /// <summary>
        /// Save is checked before Cancel; a name matching neither is returned unchanged.
        /// </summary>
        private string GetInlineEditActionCaption(string controlName)
        {
            if (controlName.Contains("&LanviRa_InlineSave"))
                return GetTranslation("K2BT_InlineSave");
            if (controlName.Contains("&LanviRa_InlineCancel"))
                return GetTranslation("K2BT_InlineCancel");
            return controlName;
        }

        /// <summary>
        /// Renders a context text block as an anchor. The style attribute is written whenever
        /// itemStyle is not null, so an empty style gives style="".
        /// </summary>
        private void GetContextTextBlockHtml(AttributeValues attributeValues, string htmlAttributes, StringBuilder html)
        {
            html.Append("<a");
            if (attributeValues.itemStyle != null)
            {
                html.Append($" style=\"{attributeValues.itemStyle}\"");
            }
            html.Append(">");
            SetCaptionExpression(html, attributeValues);
            html.Append("</a>");
        }

        /// <summary>
        /// The span holds the style and the extra HTML attributes, and the caption sits in an inner
        /// anchor.
        /// </summary>
        private void GetLinkTextBlockHtml(AttributeValues attributeValues, string htmlAttributes, StringBuilder html)
        {
            html.Append("<span");
            if (attributeValues.itemStyle != null)
            {
                html.Append($" style=\"{attributeValues.itemStyle}\"");
            }
            html.Append(htmlAttributes);
            html.Append(">");
            html.Append("<a>");
            SetCaptionExpression(html, attributeValues);
            html.Append("</a>");
            html.Append("</span>");
        }

        /// <summary>
        /// Plain text block: the extra attributes go on the span and no item style is applied.
        /// </summary>
        private void GetTextBlockHtml(AttributeValues attributeValues, string htmlAttributes, StringBuilder html)
        {
            html.Append("<span");
            html.Append(htmlAttributes);
            html.Append(">");
            SetCaptionExpression(html, attributeValues);
            html.Append("</span>");
        }
    }
}
