/*
 * Renders preview HTML for form controls into a caller-supplied StringBuilder. Edit fields become
 * textareas or text inputs with sample values. Buttons and images first try to resolve to an image
 * through the event and action maps, and fall back to plain markup when none is found. Image paths
 * go through a chain of GetImagePath overloads that ends in a cache keyed by style name and image
 * name. On a cache miss, ExtractImage writes the style's image item to the temp folder, or copies
 * a standard image, trying the style's theme and then the any-theme name. GetSampleHtml builds a
 * panel's HTML, parses it as XML and returns the body element's markup.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Xml;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Events;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Architecture.UI.Framework.Preview;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Entities.Reflection.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Reflection;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.GXResx;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WWP;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Udm.Framework;

using Connector;

using Jalnora.Common.Helpers.Structure;
using LanviRa.Utils.Preview.StaticMaps;

namespace LanviRa.Utils.Preview
{
	using Constants = Connector.Constants;

	public partial class LanviRaPreviewProvider
	{
		/// <summary>
		/// Multi-row character fields that are not inline-edit variables become a textarea whose
		/// text is the translated control name. Everything else becomes a single-line text input.
		/// Date and datetime inputs are wrapped in an input-group div with a calendar image button;
		/// the div opens before the input and closes after it, so both steps test the same
		/// isDateType flag.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetEditAttributeHtml(AttributeValues attributeValues, string attsString, string styleName, StringBuilder html)
		{
			if (attributeValues.itemRows > 1 && IsCharacterType(attributeValues.itemDatatype) && !IsInlineEditVariable(attributeValues))
			{
				html.Append($"<textarea");
				html.Append($" rows=\"{attributeValues.itemRows}\"");
				html.Append($" cols=\"{attributeValues.itemColumns}\"");
				html.Append(attsString);
				html.Append(">");
				html.Append(HttpUtility.HtmlEncode(GetTranslation(attributeValues.controlName)));
				html.Append("</textarea>");
				return;
			}

			bool isDateType = attributeValues.itemDatatype == eDBType.DATE || attributeValues.itemDatatype == eDBType.DATETIME;
			if (isDateType)
			{
				html.Append($"<div class=\"input-group dp_container\">");
			}
			html.Append($"<input type=\"text\"");
			html.Append(attsString);
			if (IsInlineEditVariable(attributeValues))
			{
				// Inline-edit variables are checked before every sample value below, so a numeric
				// inline variable ending in "_from" still shows its field value.
				html.Append($" value=\"{GetValueForField(attributeValues)}\"");
			}

			else if (attributeValues.itemDatatype == eDBType.NUMERIC && attributeValues.controlName.EndsWith("_from", StringComparison.InvariantCultureIgnoreCase))
			{
				// Numeric range bounds get fixed samples, compared case-insensitively: a control
				// named "Price_From" shows 0 and one named "Price_to" shows 99.
				html.Append(" value=\"0\"");
			}
			else if (attributeValues.itemDatatype == eDBType.NUMERIC && attributeValues.controlName.EndsWith("_to", StringComparison.InvariantCultureIgnoreCase))
			{
				html.Append(" value=\"99\"");
			}
			else if (attributeValues.itemDatatype == eDBType.DATE)
			{
				html.Append(" value=\"  /  /  \" text-align=\"right\"");
			}
			else if (attributeValues.itemDatatype == eDBType.DATETIME)
			{
				html.Append(" value=\"  /  /   12:00 AM\" text-align=\"right\"");
			}
			else if (attributeValues.captionExpression != null)
			{
				html.Append(" value=\"");
				// The caption expression is replaced by the control name before
				// SetCaptionExpression writes into the open value attribute, so the value written
				// is based on the control name.
				attributeValues.captionExpression = attributeValues.controlName;
				this.SetCaptionExpression(html, attributeValues);
				html.Append("\"");
			}
			html.Append("/>");

			if (isDateType)
			{
				html.Append($"<span class=\"input-group-btn\">");
				html.Append("<a class=\"btn btn-default\">");
				GetImageHtml("calendar", styleName, " class=\"gx-disabled\"", html);
				html.Append("</a>");
				html.Append("</span>");
				html.Append("</div>");
			}
		}

		/// <summary>
		/// Buttons render as an image when GeneratedAsImage finds one for their event or action.
		/// Otherwise they render as an input button carrying the translated, HTML-encoded caption.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetButtonAttributeHtml(AttributeValues attributeValues, string attsString, string styleName, StringBuilder html)
		{
			if (!this.GeneratedAsImage(attributeValues, styleName, attsString, html))
			{
				html.Append("<input type=\"button\"");
				html.Append($"{attsString}");
				if (attributeValues.captionExpression != null)
				{
					html.Append($" value=\"{HttpUtility.HtmlEncode(GetTranslation(attributeValues.captionExpression))}\"");
				}
				html.Append("/>");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetCheckBoxAttributeHtml(AttributeValues attributeValues, string attsString, StringBuilder strBuilder, bool @checked)
		{
			strBuilder.Append("<input type=\"checkbox\"");
			strBuilder.Append($"{attsString}");
			if (attributeValues.captionExpression != null)
			{
				strBuilder.Append($" value=\"{HttpUtility.HtmlEncode(GetTranslation(attributeValues.captionExpression))}\"");
			}
			if (@checked)
			{
				strBuilder.Append(" checked=\"checked\"");
			}
			strBuilder.Append("/>");
			// An empty label follows every checkbox, whether or not it is checked.
			strBuilder.Append("<label data-gx-sr-only=\"\" />");
		}

		/// <summary>
		/// Images that no event or action resolves split in two ways: those whose container class
		/// contains "ActionColumn" render as an edit input, and all others show the
		/// PreviewImageSample placeholder.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetImageAttributeHtml(AttributeValues attributeValues, string attsString, string styleName, StringBuilder strBuilder, bool insideGrid, StyleObject style)
		{
			if (!this.GeneratedAsImage(attributeValues, styleName, attsString, strBuilder))
			{
				if (attributeValues.itemContainerClass != null && attributeValues.itemContainerClass.Contains("ActionColumn"))
				{
					GetEditAttributeHtml(attributeValues, attsString, styleName, strBuilder);
				}
				else
				{
					GetEmptyImage(attributeValues, strBuilder, insideGrid, style);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetEmptyImage(AttributeValues attributeValues, StringBuilder html, bool insideGrid, StyleObject style)
		{
			// The src path comes from the provider's StyleQualifiedName, not from the styleName
			// that the caller holds.
			html.Append("<img id=\"" + attributeValues.controlName + "\" " +
					"class=\"" + style.GetWebClass(attributeValues.itemClass) + "\"" +
					style.GetStyle() + " " +
					"alt=\"" + attributeValues.controlName + "\" " +
					"src=\"" + GetImagePath(PreviewImageSample) + "\">" +
					"<!-- Comment included for correct preview render -->" +
					"</img>");
		}

		/// <summary>
		/// Takes the image name first from the trimmed onClick event in EventToImageMap. Only when
		/// no event mapping exists does control type 20 consult GetStandardImage. When no name
		/// results, nothing is written and false is returned, so the caller renders its own markup.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GeneratedAsImage(AttributeValues attributeValues, string styleName, string attsString, StringBuilder html)
		{
			string eventHandler = null;
			string eventTrigger = attributeValues.onClickEvent?.Trim();
			if (eventTrigger != null && EventToImageMap.ContainsKey(eventTrigger))
			{
				eventHandler = EventToImageMap[eventTrigger];
			}
			else if (attributeValues.controlInput == (ATT.ControlType_Enum)20)
			{
				eventHandler = GetStandardImage(attributeValues, eventHandler);
			}

			if (string.IsNullOrWhiteSpace(eventHandler))
			{
				return false;
			}

			GetImageHtml(eventHandler, styleName, attsString, html);
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetStandardImage(AttributeValues attributeValues, string imageName)
		{
			// Drops the first character of the control name: "XUpdate" gives "Update". An empty
			// control name makes Substring throw.
			string ActionName = attributeValues.controlName.Substring(1);

			// Every branch needs the name in ActionToEvent and its mapped event in
			// EventToImageMap, or the indexer throws. The name must also contain Delete, Display
			// or Update.
			if (ActionToEvent.ContainsKey(ActionName) && ActionName.Contains("Delete"))
			{
				imageName = LanviRaPreviewProvider.EventToImageMap[LanviRaPreviewProvider.ActionToEvent[ActionName]];
			}
			else if (ActionToEvent.ContainsKey(ActionName) && ActionName.Contains("Display"))
			{
				imageName = LanviRaPreviewProvider.EventToImageMap[LanviRaPreviewProvider.ActionToEvent[ActionName]];
			}
			else if (ActionToEvent.ContainsKey(ActionName) && ActionName.Contains("Update"))
			{
				imageName = LanviRaPreviewProvider.EventToImageMap[LanviRaPreviewProvider.ActionToEvent[ActionName]];
			}

			// This fallback applies only when nothing matched. For example,
			// "RemoveSelectedItem_Lines" maps to "LanviRaDeleteSelectedItem". In GeneratedAsImage
			// the incoming imageName is always null.
			if (string.IsNullOrWhiteSpace(imageName) && ActionName.StartsWith("RemoveSelectedItem_"))
			{
				imageName = "LanviRaDeleteSelectedItem";
			}

			return imageName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetImageHtml(string imageName, string styleName, string attsString, StringBuilder strBuilder)
		{
			string imagePath = null;
			strBuilder.Append("<img");
			strBuilder.Append(attsString);
			imagePath = GetImagePath(styleName, imageName);
			// A missing path becomes a literal marker so that src still receives a value.
			if (string.IsNullOrWhiteSpace(imagePath))
			{
				imagePath = "NoMapInPreviewStaticMaps";
			}

			// Attributes already present in attsString take precedence. The check needs a leading
			// space before the attribute name.
			if (!attsString.Contains(" src="))
			{
				strBuilder.Append(" src=\"" + imagePath + "\"");
			}

			if (!attsString.Contains(" data-gx-imageobject="))
			{
				strBuilder.Append(" data-gx-imageobject=\"" + imageName + "\"");
			}

			strBuilder.Append("/>");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual string GetSampleHtml(KBObject sampleWebPanel, StyleObject style, string styleName, string colorVariant)
		{
			// GetHtmlBody's output must be well-formed XML or LoadXml throws. When the root is not
			// body, its first child is returned instead: for <html><body>…</body></html> the
			// result is the body's markup.
			string html = this.GetHtmlBody(sampleWebPanel, style, styleName, colorVariant, null);
			XmlDocument document = new XmlDocument();
			document.LoadXml(html);
			XmlNode htmlXml = document;
			if (htmlXml.FirstChild.Name != "body")
			{
				htmlXml = htmlXml.FirstChild.FirstChild;
			}

			return htmlXml.OuterXml;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string AddToStyle(string itemStyle, string styleItemName, string styleItemValue)
		{
			if (itemStyle == null)
			{
				// Each entry ends with a semicolon so appends chain: (null, "width", "10px") gives
				// "width:10px;", and then ("height", "5px") extends it to
				// "width:10px;height:5px;".
				return styleItemName + ":" + styleItemValue + ";";
			}
			return itemStyle + "" + styleItemName + ":" + styleItemValue + ";";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetImagePath(string imageName)
		{
			return GetImagePath(this.StyleQualifiedName, imageName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetImagePath(string styleName, string imageName)
		{
			// A null name returns null before any lookup, so nothing is cached for it.
			if (imageName == null)
			{
				return null;
			}
			return GetImagePath(Image.Get(Model, imageName), styleName, imageName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetImagePath(Image image, string styleName, string imageName)
		{
			return GetImagePath(image, imageName, this.StyleObject.KBObject, styleName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetImagePath(Image image, string imageName, KBObject style, string styleName)
		{
			string filePath;
			// Null results are cached too, so a name that failed once is not looked up again for
			// the same style.
			if (this.m_ImagePathsCache.ContainsKey((styleName, imageName)))
			{
				return this.m_ImagePathsCache[(styleName, imageName)];
			}
			// filePath starts null so that ExtractImage chooses the temp file name.
			filePath = null;

			ImageItem imageItem;

			ExtractImage(image, styleName, imageName, style, out imageItem, ref filePath);

			this.m_ImagePathsCache[(styleName, imageName)] = filePath;
			return filePath;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ExtractImage(Image image, string styleName, string imageName, KBObject style, out ImageItem imageItem, ref string filePath)
		{
			ImageStaticMap standardImage;
			imageItem = null;
			if (image != null && style != null)
			{
				// The style-specific item is tried first, then DefaultItem. With style "Dark" and
				// file "add.png", the saved copy is "Dark_add.png" in the temp folder. Returning
				// after the save skips the standard-image fallback.
				imageItem = image.GetForStyle(style.QualifiedName, null, null);
				if (imageItem == null)
				{
					imageItem = image.DefaultItem;
				}
				if (imageItem != null && imageItem.ImageFile != null)
				{
					if (filePath == null)
					{
						filePath = Path.Combine(Path.GetTempPath(), $"{styleName}_{imageItem.ImageFile.FileName}");
					}
					imageItem.ImageFile.Save(filePath);
					return;
				}
			}

			// This point is reached when there is no image object, no style, or no file in the
			// item; imageItem can still be non-null here.
			standardImage = AppImageProvider.Instance.GetStandardImage(styleName, imageName);
			if (standardImage == null)
			{
				standardImage = AppImageProvider.Instance.GetStandardImage(Constants.AnyThemeName, imageName);
			}
			if (standardImage == null)
			{
				// filePath stays null, GetImagePath caches null, and GetImageHtml then uses its
				// marker.
				return;
			}

			if (filePath == null)
			{
				filePath = Path.Combine(Path.GetTempPath(), standardImage.FileName);
			}
			try
			{
				// The copy overwrites any earlier temp file. An IOException is ignored, and the
				// path is still returned and cached.
				File.Copy(Path.Combine(LanviRaPreviewProvider.PreviewDirectory, standardImage.FileName), filePath, true);
			}
			catch (IOException)
			{
			}
			// An item that had no file of its own is pointed at the copied standard image through
			// the model's reference resolver.
			if (imageItem != null)
			{
				imageItem.ImageReference = Model.ReferenceResolver.ResolveUrl(filePath);
				if (imageItem.ImageFile != null)
				{
					imageItem.ImageFile.FilePath = Path.GetFullPath(filePath);
				}
			}
		}
	}
}
