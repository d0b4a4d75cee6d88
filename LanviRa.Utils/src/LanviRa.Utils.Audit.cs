/*
 * Wraps diagnostic messages and holds shared names and option values for the LanviRa utilities.
 * OutputError, OutputMessage and OutputWarning take a Message, read its formatted code and text,
 * and pass them with a fixed severity and optional positions to the base diagnostic. The static
 * classes and enums are compile-time names and option values: procedures, structure levels, user
 * controls, literals, theme classes and design settings. Callers use them instead of repeating
 * literals. None of the types keeps instance state of its own.
 */
using System;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Packages;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Diagnostics;
using ApplicationModelUtility = Jalnora.Architecture.Common.Objects.ApplicationModelUtility;
using System.CodeDom;
using System.CodeDom.Compiler;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Language;
using Jalnora.Architecture.Common.Events;
using Jalnora.Genexus.Common;
using Jalnora.Common.Location;
using System.Security.Cryptography;
using System.Linq.Expressions;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils.DesignSystemCfg;
using System.Runtime.CompilerServices;

namespace LanviRa.Utils
{
	public partial class OutputError : Jalnora.Common.Diagnostics.OutputError
	{
		/// <summary>
		/// Each constructor in the three output classes reaches this one, directly or through the
		/// Message overloads, and it forwards code, text, level and positions unchanged to the base
		/// diagnostic.
		/// </summary>
		internal OutputError(string code, string text, Jalnora.Common.Diagnostics.MessageLevel level, params IPosition[] position) : base(code, text, level, position)
		{
		}

		/// <summary>
		/// The message is split into its formatted code and its text before the base diagnostic is
		/// built. A null msg fails with a NullReferenceException inside GetFormattedCode. The empty
		/// position array gives an error entry with no location.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]public OutputError(Message msg) : this(GetFormattedCode(msg), GetText(msg), Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.Common.Location.IPosition [0])
		{
		}

		/// <summary>
		/// Like the Message-only overload, the level is fixed at Error, but here the caller's
		/// positions are forwarded so the entry points to those locations.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]public OutputError(Message msg, params IPosition[] position) : this(GetFormattedCode(msg), GetText(msg), Jalnora.Common.Diagnostics.MessageLevel.Error, position)
		{
		}

		/// <summary>
		/// Lets subclasses choose the severity. The single-argument OutputMessage and OutputWarning
		/// constructors call it with an empty position array, so their entries have no location.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]internal OutputError(Message msg, Jalnora.Common.Diagnostics.MessageLevel level, params IPosition[] position) : this(GetFormattedCode(msg), GetText(msg), level, position)
		{
		}

		/// <summary>
		/// Static because it runs inside a constructor initializer, before any instance exists. Its
		/// result becomes the code argument of the string-based constructor.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
internal static string GetFormattedCode(Message message)
		{
			return message.FormattedCode;
		}

		/// <summary>
		/// Arguments are evaluated left to right, so for a null message the FormattedCode read
		/// fails before this one runs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
internal static string GetText(Message message)
		{
			return message.Text;
		}
	}

	/// <summary>
	/// Same construction path as OutputError, with severity Message instead of Error.
	/// </summary>
	public class OutputMessage : OutputError
	{
		/// <summary>
		/// Goes through OutputError's internal level overload rather than the string constructor,
		/// so the code and text come from OutputError's helpers.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]public OutputMessage(Message msg) : base(msg, Jalnora.Common.Diagnostics.MessageLevel.Message, new Jalnora.Common.Location.IPosition [0])
		{
		}

		/// <summary>
		/// Calls the string-based base constructor directly, so the unqualified helpers bind to
		/// this class's hiding versions. Both read the same two properties, so the result matches
		/// the other overload.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public OutputMessage(Message msg, params IPosition[] position) : base(GetFormattedCode(msg), GetText(msg), Jalnora.Common.Diagnostics.MessageLevel.Message, position)
		{
		}

		/// <summary>
		/// The new modifier hides OutputError's helper of the same name. Inside this class an
		/// unqualified call resolves here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
new internal static string GetFormattedCode(Message message)
		{
			return message.FormattedCode;
		}

		/// <summary>
		/// Reads only Text, with no formatting, like its OutputError counterpart.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
new internal static string GetText(Message message)
		{
			return message.Text;
		}
	}

	/// <summary>
	/// Mirrors OutputMessage with severity Warning. Only the level differs between the two
	/// subclasses.
	/// </summary>
	public class OutputWarning : OutputError
	{

		/// <summary>
		/// With an empty position array, the warning carries no source location.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]public OutputWarning(Message msg) : base(msg, Jalnora.Common.Diagnostics.MessageLevel.Warning, new Jalnora.Common.Location.IPosition [0])
		{
		}

		/// <summary>
		/// Positions are passed as given. A call with none yields an empty params array, not null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]public OutputWarning(Message msg, params IPosition[] position) : base(GetFormattedCode(msg), GetText(msg), Jalnora.Common.Diagnostics.MessageLevel.Warning, position)
		{
		}

		/// <summary>
		/// Hides OutputError.GetFormattedCode, so the constructor above binds here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
new internal static string GetFormattedCode(Message message)
		{
			return message.FormattedCode;
		}

		/// <summary>
		/// Returns the raw text property, as the other two GetText helpers do.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
new internal static string GetText(Message message)
		{
			return message.Text;
		}
	}

	/// <summary>
	/// None is 2 rather than 0, so default(ActivityLogDefaultItems) is ObjectParameters, not None.
	/// </summary>
	public enum ActivityLogDefaultItems
	{

		ObjectParameters = 0,

		GridSelectionKey = 1,

		None = 2,
	}

	/// <summary>
	/// default(ActivityLogValue) is Disabled, since it holds 0.
	/// </summary>
	public enum ActivityLogValue
	{

		Disabled = 0,

		Enabled = 1,
	}

	/// <summary>
	/// The four grid view procedure names carry the module prefix "LanviRa.IntegrationProcedures."
	/// and are written out in full. Renaming that module means editing each string. The nested
	/// classes hold names without a prefix.
	/// </summary>
	public static class BasicObjectNames
	{

		/// <summary>
		/// This is an object name, unlike the procedure constants below it.
		/// </summary>
		public const string GridSettingsDefaultLayoutObject = "DefaultGridSettings";

		public const string GetGridViewsProcedure = "LanviRa.IntegrationProcedures.GetGridViews";

		public const string LoadGridViewProcedure = "LanviRa.IntegrationProcedures.LoadGridView";

		public const string deleteGridViewProcedure = "LanviRa.IntegrationProcedures.DeleteGridView";

		public const string SaveCurrentGridViewProcedure = "LanviRa.IntegrationProcedures.SaveCurrentGridView";

		/// <summary>
		/// These are data provider object names. Each value equals its constant name.
		/// </summary>
		public static class DataProviders
		{

			public const string K2BT_ImageRegionSelectorTheaterSample = "K2BT_ImageRegionSelectorTheaterSample";

			public const string K2BT_DaysPeriodsBackwardsDatetimeRangeProvider = "K2BT_DaysPeriodsBackwardsDatetimeRangeProvider";
		}

		/// <summary>
		/// These are a getter and setter pair of procedure names. They differ only in Get versus
		/// Set.
		/// </summary>
		public static class Procedures
		{

			public const string TALTALINGetTrnContextByName = "TALTALINGetTrnContextByName";

			public const string TALTALINSetTrnContextByName = "TALTALINSetTrnContextByName";
		}

		/// <summary>
		/// This is the name of a web component object used as a placeholder.
		/// </summary>
		public static class WebComponents
		{

			public const string LanviRaComponentPlaceHolder = "LanviRaComponentPlaceHolder";
		}
	}

	/// <summary>
	/// Each value equals its constant name, so "K2BT_From" is both the identifier and the looked-up
	/// key.
	/// </summary>
	public static class LanguageStrings
	{

		public const string K2BT_From = "K2BT_From";

		public const string K2BT_To = "K2BT_To";
	}

	/// <summary>
	/// Here the constant names differ from their values: InlineEditSaveLiteral holds
	/// "K2BT_InlineSave".
	/// </summary>
	public static class LiteralNames
	{

		public const string InlineEditSaveLiteral = "K2BT_InlineSave";

		public const string InlineEditCancelLiteral = "K2BT_InlineCancel";
	}

	/// <summary>
	/// Values are explicit, so reordering members keeps Object at 0, WebForm at 1 and Action at 2.
	/// </summary>
	public enum PropertiesOwner
	{

		Object = 0,

		WebForm = 1,

		Action = 2,
	}

	/// <summary>
	/// Each name containing a dot addresses a level inside the structure named before the dot. For
	/// example, "TALTALINGridState.FilterValue" is level FilterValue of TALTALINGridState. If a
	/// parent name changes, its level names must change with it.
	/// </summary>
	public static class SDTNames
	{

		/// <summary>
		/// The level names below repeat this literal instead of building on the constant. A rename
		/// here is not picked up by FilterValuesSDTLevelName.
		/// </summary>
		public const string GridStateSDTName = "TALTALINGridState";

		public const string FilterValuesSDTLevelName = "TALTALINGridState.FilterValue";

		public const string TALTALINGridTotals = "TALTALINGridTotals";

		public const string TALTALINGridTotalsItem = "TALTALINGridTotals.Column";

		public const string TALTALINGridConfigurationSDTName = "TALTALINGridConfiguration";

		public const string TALTALINColumnsSDTName = "TALTALINGridColumns";

		public const string TALTALINColumnsSDTLevelName = "TALTALINGridColumns.TALTALINGridColumnsItem";

		public const string ColumnsInfo = "TALTALINGridColumnInfo";

		public const string ColumnsInfoItem = "TALTALINGridColumnInfo.Column";

		public const string TALTALINGridOrders = "TALTALINGridOrders";

		public const string TALTALINGridOrdersItem = "TALTALINGridOrders.TALTALINGridOrdersItem";

		public const string TALTALINValueDescriptionCollection = "TALTALINValueDescriptionCollection";

		public const string TALTALINValueDescriptionCollectionItem = "TALTALINValueDescriptionCollection.Item";

		public const string TALTALINFilterValuesSDT = "TALTALINFilterValuesSDT";

		public const string TALTALINFilterValuesSDTItem = "TALTALINFilterValuesSDT.TALTALINFilterValuesSDTItem";

		/// <summary>
		/// This is a level nested two deep: MultipleValuesItem inside TALTALINFilterValuesSDTItem
		/// inside TALTALINFilterValuesSDT.
		/// </summary>
		public const string TALTALINFilterValuesSDTItemMultipleValueItem = "TALTALINFilterValuesSDT.TALTALINFilterValuesSDTItem.MultipleValuesItem";

		public const string TALTALINNumericRangeSet = "TALTALINNumericRangeSet";

		public const string TALTALINNumericRangeSetItem = "TALTALINNumericRangeSet.Item";

		/// <summary>
		/// The constant says Date, but its value says Datetime. The level name below repeats the
		/// value, "TALTALINDatetimeRangeSet", not the constant's wording.
		/// </summary>
		public const string TALTALINDateRangeSet = "TALTALINDatetimeRangeSet";

		public const string TALTALINDateRangeSetItem = "TALTALINDatetimeRangeSet.Item";

		/// <summary>
		/// This value has no TALTALIN prefix, unlike most structure names here.
		/// </summary>
		public const string SavedGridView = "SavedGridViewSDT";

		public const string TALTALINAttributeValue = "TALTALINAttributeValue";

		public const string TALTALINAttributeValueItem = "TALTALINAttributeValue.Item";

		/// <summary>
		/// The value's prefix is K2BT_, not TALTALIN. Matching uses the value, so the three level
		/// names below start with "K2BT_ExtendedGridMetadata".
		/// </summary>
		public const string TALTALINExtendedGridMetadata = "K2BT_ExtendedGridMetadata";

		/// <summary>
		/// Const concatenation is folded at compile time to "K2BT_ExtendedGridMetadata.Column".
		/// Unlike the other levels, it follows any change to its parent automatically.
		/// </summary>
		public const string TALTALINExtendedGridMetadataColumn = TALTALINExtendedGridMetadata + ".Column";

		public const string TALTALINExtendedGridMetadataActionGroup = TALTALINExtendedGridMetadata + ".ActionGroup";

		public const string TALTALINExtendedGridMetadataColumnGroup = TALTALINExtendedGridMetadata + ".ColumnGroup";

		public const string K2BT_CSVImportParameters = "K2BT_CSVImportParameters";
	}

	/// <summary>
	/// A zero-valued default picks DesignSystem.
	/// </summary>
	public enum StyleTypes
	{

		DesignSystem = 0,

		Theme = 1,
	}

	/// <summary>
	/// These are user control names. QueryViewer is the one value here without a TALTALIN prefix.
	/// </summary>
	public static class UserControlNames
	{

		public const string AccordionMenuUserControl = "TALTALINAccordionMenu";

		public const string BeautifyUser = "TALTALINControlBeautify";

		/// <summary>
		/// This has the same value as TALTALINTagsViewerUserControl, so both constants refer to one
		/// control. Editing only one of them makes them refer to different controls.
		/// </summary>
		public const string TagsViewer = "TALTALINTagsViewer";

		public const string HorizontalMenu = "TALTALINHorizontalMenu";

		public const string DateRangePickerUserControl = "TALTALINDateRangePicker";

		public const string TALTALINTagsViewerUserControl = "TALTALINTagsViewer";

		public const string ListViewerUserControl = "TALTALINListViewer";

		public const string RangeSliderUserControl = "TALTALINRangeSlider";

		public const string Popover = "TALTALINPopOver";

		/// <summary>
		/// This value has no prefix, so it cannot be found by searching for TALTALIN.
		/// </summary>
		public const string QueryViewer = "QueryViewer";

		public const string TALTALINContextHelpResponsive = "TALTALINContextHelpResponsive";

		public const string TALTALINGridExtensions = "TALTALINGridExtensions";

		public const string TALTALINDesktopNotification = "TALTALINDesktopNotification";

		/// <summary>
		/// This is a property name on controls, not a control name. It is kept apart from the
		/// control names above.
		/// </summary>
		public static class CollectionControlTypeUserControlProperties
		{

			public const string SelectedValues = "SelectedValues";
		}

		/// <summary>
		/// These are event names raised by the grid extensions control named by
		/// TALTALINGridExtensions.
		/// </summary>
		public static class GridExtensionEvents
		{

			public const string ColumnOrderChanged = "ColumnOrderChanged";

			public const string OrderByChanged = "OrderByChanged";
		}

		/// <summary>
		/// These are property names on the same grid extensions control.
		/// </summary>
		public static class GridExtensionProperties
		{

			public const string GridMetadata = "GridMetadata";

			public const string SelectedOrderBy = "SelectedOrderBy";

			public const string SelectedColumnOrder = "SelectedColumnOrder";
		}
	}

	/// <summary>
	/// Names follow Owner_Member. For example, ActionGroup_Contents holds the member "Contents" of
	/// the ActionGroup object "K2BT_ActionGroup". Member values carry no owner prefix, so the owner
	/// must be known from context.
	/// </summary>
	public static class UserControlObjectNames
	{

		public const string K2BT_Stepper = "K2BT_Stepper";

		/// <summary>
		/// This is a description text containing a space, not an identifier like its neighbours.
		/// </summary>
		public const string K2BT_StepperDescription = "Stepper LanviRa";

		public const string ModalWindow = "K2BT_ModalWindow";

		public const string ConfirmDialog = "K2BT_ConfirmDialog";

		public const string ActionGroup = "K2BT_ActionGroup";

		public const string ActionGroup_Contents = "Contents";

		public const string ActionGroup_HeaderCaption = "HeaderCaption";

		public const string ActionGroup_HeaderImageURI = "HeaderImageURI";

		/// <summary>
		/// This slot name belongs to ModalWindow, although it is listed after the ActionGroup
		/// members.
		/// </summary>
		public const string ModalWindow_ModalContentSlot = "ModalContent";

		public const string Component = "K2BT_Component";

		public const string Component_Title = "Title";

		public const string Component_Icon = "Icon";

		public const string Component_Collapsible = "Collapsible";

		public const string Component_Open = "Open";

		public const string Component_ShowBorders = "ShowBorders";

		/// <summary>
		/// This and the next constant are event names. The surrounding Component members are
		/// properties or slots.
		/// </summary>
		public const string Component_OnOpenEvent = "OnOpen";

		public const string Component_OnCollapseEvent = "OnCollapse";

		public const string Component_ContentSlot = "Content";
	}

	/// <summary>
	/// The value starts with an underscore, so appended to "Total" it gives "Total_InGridVariable".
	/// </summary>
	public static class VariableNames
	{

		public const string InLineVariableSufix = "_InGridVariable";
	}
}
namespace LanviRa.Utils.DesignSystemCfg
{
	/// <summary>
	/// Values run from 0 to 35 without gaps and are set explicitly. Color borders (31 to 34) follow
	/// Generic, so numeric ranges do not group related properties.
	/// </summary>
	public enum CfgPropertyTypes
	{

		PaddingVertical = 0,

		PaddingTop = 1,

		PaddingRight = 2,

		PaddingBottom = 3,

		PaddingLeft = 4,

		Font = 5,

		FontFamily = 6,

		FontSize = 7,

		FontStyle = 8,

		FontWeight = 9,

		MarginTop = 10,

		MarginBottom = 11,

		Height = 12,

		MinHeight = 13,

		AlignVertical = 14,

		AlignItemsVertical = 15,

		FieldWidth = 16,

		FieldBorders = 17,

		BorderTop = 18,

		BorderRight = 19,

		BorderBottom = 20,

		BorderLeft = 21,

		FieldCorners = 22,

		BorderTopCorner = 23,

		BorderRightCorner = 24,

		BorderBottomCorner = 25,

		BorderLeftCorner = 26,

		TextTransform = 27,

		TextColor = 28,

		BackgroundColor = 29,

		Generic = 30,

		BorderTopColor = 31,

		BorderBottomColor = 32,

		BorderLeftColor = 33,

		BorderRightColor = 34,

		GenericCorners = 35,
	}

	/// <summary>
	/// A zero-valued default picks Class.
	/// </summary>
	public enum CssSelectorTypes
	{

		Class = 0,

		Element = 1,
	}

	public enum ItemCategory
	{

		Headers = 0,

		Grids = 1,

		Controls = 2,

		Buttons = 3,
	}

	/// <summary>
	/// Declaration order does not match value order: RoundedXSmall is 7 but sits between 1 and 2.
	/// No member has 0, so default(Variants) matches none of them.
	/// </summary>
	internal enum Variants
	{

		Square = 1,

		RoundedXSmall = 7,

		RoundedSmall = 2,

		RoundedMedium = 3,

		RoundedLarge = 4,

		RoundedXLarge = 5,
		
		/// <summary>
		/// With 6, the seven members cover 1 through 7 with no repeats.
		/// </summary>
		Eliptical = 6
	}
}
namespace LanviRa.Utils.PropertiesDefinition
{
	/// <summary>
	/// default(DefaultUXConfiguration) is TALTALINModern.
	/// </summary>
	public enum DefaultUXConfiguration
	{

		TALTALINModern = 0,

		TALTALINFlat = 1,

		TALTALINOrion = 2,
	}
}
namespace LanviRa.Utils.ThemesManagement
{
	/// <summary>
	/// These are CSS class names. InputGroup and InputGroupButton are lower case and hyphenated,
	/// unlike the prefixed names around them.
	/// </summary>
	public static class ThemeClasses
	{

		public const string InvisibleSection = "Section_Invisible";

		public const string InputGroup = "input-group";

		public const string InputGroupButton = "input-group-btn";

		public const string PromptImageAndFieldContainer = "LanviRaSection_PromptImageAndFieldContainer";

		public const string PromptImageContainer = "LanviRaSection_PromptImageContainer";

		public const string ComponentTable100PerCent = "Table_Basic_Widht100Percent";

		public const string ComponentTitleWithIcon = "LanviRaTable_ComponentTitleWithIcon";

		public const string ComponentTitle = "TextBlock_Subtitle";

		/// <summary>
		/// The value names a layout style, FloatRight, rather than the collapsible use the
		/// constant's name gives.
		/// </summary>
		public const string CollapsibleImageTableContainer = "LanviRaTable_FloatRight";

		public const string BusinessAnalysisContainerTable = "LanviRaTable_BusinessAnalysisContainer";

		public const string PopOverComponentContainer = "K2BT_PopOverContainer";

		public const string CollapseCardImage = "K2BT_CollapseCardImage";

		public const string GridVerticalScrollContainer = "K2BT_GridVerticalScrollContainer";

		public const string FreezeColumnTitles = "K2BT_FreezeColumnTitles";

		public const string GridHorizontalScroll = "K2BT_GridScroll";

		/// <summary>
		/// This container and the next three text block classes style pagination: normal, disabled
		/// and current page.
		/// </summary>
		public const string LanviRaTable_PaginationContainer = "LanviRaTable_PaginationContainer";

		public const string LanviRaTextBlock_PaginationNormal = "LanviRaTextBlock_PaginationNormal";

		public const string LanviRaTextBlock_PaginationDisabled = "LanviRaTextBlock_PaginationDisabled";

		public const string LanviRaTextBlock_PaginationCurrent = "LanviRaTextBlock_PaginationCurrent";

		public const string ActionTableCell = "LanviRaTableCell_ActionContainer";

		public const string ActionsTableLeftContainer = "LanviRaTableActionsLeftContainer";

		/// <summary>
		/// Its value prefix is TALTALIN, while the left container uses LanviRa, so the two values
		/// do not share a prefix.
		/// </summary>
		public const string ActionsTableRightContainer = "TALTALINTableActionsRightContainer";

		public const string ActionImageGridView = "LanviRaImage_GridViewAction";

		/// <summary>
		/// This and the next two classes mark grid selection: the grid while selecting, a selected
		/// item and a selectable item.
		/// </summary>
		public const string LanviRa_GridSelecting = "LanviRa_GridSelecting";

		public const string LanviRa_SelectedItem = "LanviRa_SelectedItem";

		public const string LanviRa_SelectableItem = "LanviRa_SelectableItem";

		public const string K2BT_TextAction = "K2BT_TextAction";

		public const string VerticalTabs = "VerticalTabs";

		public const string GridColumnFilterSection = "K2BT_GridColumnFilterSection";
		
		/// <summary>
		/// This is paired with SemanticRangeManualFilter below. Both values use the
		/// K2BT_SemanticRange prefix.
		/// </summary>
		public const string SemanticRangeListContainer = "K2BT_SemanticRangeListFilter";
		public const string SemanticRangeManualFilter = "K2BT_SemanticRangeManualFilter";
		
		public const string TabularComponentAttributesContainer = "K2BT_TabularComponentAttributesSection";
		public const string MultipleFilterItem = "K2BT_MultipleFilterItem";

		public const string Table_ConditionalConfirm = "Table_ConditionalConfirm";

		/// <summary>
		/// The next constant's value appends "_Inner" to this one. Both are written out, so
		/// renaming one does not rename the other.
		/// </summary>
		public const string LanviRaTable_ModalWindow = "LanviRaTable_ModalWindow";
		
		public const string LanviRaTable_ModalWindow_Inner = "LanviRaTable_ModalWindow_Inner";

		public const string PopupTitle = "PopupTitle";

		public const string LanviRaButton_ActionInGroup = "LanviRaButton_ActionInGroup";

		public const string K2BT_InvisibleColumn = "K2BT_InvisibleColumn";
		
		public const string ActionColumn = "ActionColumn";

		public const string ActionVisibleOnRowHover = "ActionVisibleOnRowHover";

		public const string EditableForm = "K2BT_EditableForm";
	}
}
