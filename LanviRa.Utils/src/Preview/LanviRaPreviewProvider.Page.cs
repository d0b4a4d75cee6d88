/*
 * Builds the HTML page for a preview by filling placeholders in a template with the preview folder
 * path, theme CSS, grid actions, body markup and preview variables. A static constructor sets up
 * shared lookup tables: required user controls, hidden control names, action-to-event mappings and
 * event-to-image mappings. Virtual hooks supply the grid actions, variables, context object, style
 * object and error message reference, and subclasses can override them. The class also checks
 * whether the required user controls exist in the model and can import them from a package.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using Jalnora.Architecture.BL.Framework;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;
using Strings = Jalnora.Genexus.Common.Strings;
using LanviRa.Utils.DesignSystemOptions;
using LanviRa.Utils.Errors;
using LanviRa.Utils.Preview.StaticMaps;
using Jalnora.Udm.Framework;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils.Resources;

namespace LanviRa.Utils.Preview
{
	public partial class LanviRaPreviewProvider
	{
		/// <summary>
		/// Runs once per type before first use. All three string tables compare case-insensitively,
		/// so "update" finds the "Update" entry. Each update or delete event, standard or its F
		/// variant, maps to the same image name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static LanviRaPreviewProvider()
		{
			PreviewDirectory = Path.Combine(PathUtils.GetLanviRaFolder(), "preview");

			RequiredUserControls = new List<QualifiedName>
			{
				new QualifiedName("K2BT_ActionGroup"),
				new QualifiedName("K2BT_Component"),
				new QualifiedName("K2BT_ConfirmDialog"),
				new QualifiedName("K2BT_ModalWindow"),
			};

			HiddenControls =
				new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
					{"FirstPageCell", "SpacingLeftCell", "PreviousPageCell"};

			ActionToEvent =
				new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
				{
					{"Update", UpdateStandardEvent},
					{"Delete", DeleteStandardEvent},
					{"Display", DisplayStandardEvent},
				};

			EventToImageMap =
				new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
				{
					{UpdateStandardEvent, "TALTALINActionUpdate"},
					{DeleteStandardEvent, "TALTALINActionDelete"},
					{UpdateStandardEventF, "TALTALINActionUpdate"},
					{DeleteStandardEventF, "TALTALINActionDelete"},
					{DisplayStandardEvent, "TALTALINActionDisplay"},
				};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected string GetImageSource(Image image)
		{
			// Escapes XML special characters in the image path resolved for the current style
			// object, then doubles each backslash, so C:\a.png becomes C:\\a.png.
			return SecurityElement.Escape(image.GetImage(GetStyleObject())).Replace(@"\", @"\\");
		}

		/// <summary>
		/// Uses the CSS serialized from the model and the style object's KB object as the theme
		/// content.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string WrapHtmlBody(string previewHTML) =>
			WrapHtmlBody(previewHTML,
				CSS.Serialize(Model, m_styleObject.KBObject));

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string WrapHtmlBody(string previewHTML, string themeContent)
		{
			// Replacements run in order, so a {{THEME_CSS}} token inside previewHTML stays
			// literal, but a {{PREVIEW_VARIABLES}} token inside it is replaced. Backslashes in the
			// folder path become forward slashes.
			return Template.Replace("{{PATH}}", PreviewDirectory.Replace(@"\", "/"))
				.Replace("{{THEME_CSS}}", themeContent)
				.Replace("{{GRID_ACTIONS}}", GetGridActionsMap())
				.Replace("{{BODY_CONTENT}}", previewHTML)
				.Replace("{{PREVIEW_VARIABLES}}", PreviewVariables());
		}

		/// <summary>
		/// Gets javascript with variables to be used in preview.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual string PreviewVariables() => string.Empty;

		/// <summary>
		/// Returns true only if the file name is found in the static maps and its type is img. The
		/// out values still come from the lookup when the type differs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool GetImageObjectNameByFileName(string fileName, out string themeName, out string qualifiedName) =>
			PreviewStaticMaps.GetObjectByFileName(fileName, out var type, out themeName, out qualifiedName) &&
			type == PreviewStaticMaps.ObjectType.img;

		/// <summary>
		/// Get grid actions map as string ready to insert in Javascript
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual string GetGridActionsMap() => "[];";

		/// <summary>
		///  Override this method for getting the context object for the element.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual KBObject GetObjectForElement() => PreviewObject;

		/// <summary>
		/// Returns the preview element start point.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual EntityKey GetObjectKey() => PreviewObject?.Key;

		/// <summary>
		///  Override this method for getting the StyleObject for the preview.
		///  Return null for not overriding the preview style.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual KBObject GetStyleObject()
		{
			// A missing style reference gives null, which leaves the preview style unchanged.
			var objectReference = Properties.DARTSTYLE.GetValue(PreviewObject);
			return objectReference?.Resolve(Model);
		}

		/// <summary>
		/// Returns the resource string reference which has the text used when we can not load the preview.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual string GetCouldNotLoadPreviewErrorMessageReference() => string.Empty;

		/// <summary>
		/// True only when each of the four listed names resolves to a user control in the model.
		/// </summary>
		public bool AreRequiredUserControlsInstalled =>
			RequiredUserControls.All(x => Model.Objects.Get<KBObject>(x, ObjClass.UserControl, null) != null);

		/// <summary>
		/// Imports UserControls.xpz from the LanviRa subfolder of the GeneXus folder with default
		/// options and returns the helper's result.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool InstallRequiredUserControls() =>
			ImportHelper.ImportXpz(PathUtils.GetGeneXusFolder() + @"\LanviRa\UserControls.xpz",
				Model, ImportHelper.DefaultOptions);
	}
}
