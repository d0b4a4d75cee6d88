/*
 * Gathers the identifiers, names and enums shared across the tool code into one class and its
 * nested classes, so callers compare against or build objects from one set of values. Most members
 * are const strings, which C# copies into each calling assembly when that assembly compiles. The
 * static readonly Guid, CommandKey and ObjectDefinition fields are built from those strings when
 * the Constants type first initializes, in the order they appear in the text. ToolsDirectory, the
 * only property, joins the install directory from Context with ToolsRelativeDirectory on every
 * read, and DefaultThemes fills its arrays in its own static constructor.
 */
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using System.IO;
using System.Drawing;
using Jalnora.Common.Properties;
using System;
namespace LanviRa.Utils
{
    public class Constants
    {
        /// <summary>
        /// Recomputed on each read, so it follows any change to Context.InstallDirectory. Because
        /// ToolsRelativeDirectory is a relative path, Path.Combine appends it instead of replacing
        /// the first part: on Windows an install directory of "Inst" gives "Inst\Packages\LanviRa",
        /// with a separator inserted only when the first part does not already end in one.
        /// </summary>
        public static string ToolsDirectory { get { return Path.Combine(Context.InstallDirectory, ToolsRelativeDirectory); } }
        public const string IntegrationProceduresModuleName = "LanviRa.IntegrationProcedures";

        // Object types
        public const string UserControl = "UserControl";
        public const string Part = "Part";

        //DatasStore
        public const string DefaultDatastoreName = "Default";

        #region Guids
        /// <summary>
        /// These are consts, so they can be used where C# demands a compile-time value, such as
        /// attribute arguments. The Guid fields further down parse each of them except
        /// GeneXusRootModuleGuidString.
        /// </summary>
        public const string GeneXusRootModuleGuidString = "afa47377-41d5-4ae8-9755-6f53150aa361";
        public const string ObjectDesignerPackageGuidString = "be15a055-f4cc-408a-9218-c71184d2bc61";
        public const string TALTALINMenuGuidString = "ce7b18b7-b5b0-4b27-8c21-b77743938ddf";
        public const string TALTALINEntityServicesGuidString = "589d4b49-e3f9-4d49-aaf4-fad023028eb1";
        public const string TALTALINTrnFormGuidString = "bcc946b1-3fe3-4980-8948-42574dc14209";
        public const string TALTALINPromptGuidString = "589d4b49-e3f9-4d49-aaf4-fad023028eb6";
        public const string WebPanelDesignerGeneratorGuidString = "562b39a3-dde2-4349-9252-e9e69090c53e";
        public const string SDDesignerGeneratorGuidString = "a84e76c6-ccf5-4b03-a9d2-7c31c3d717e6";
        public const string TALTALINGeneralSettingsGuidString = "75a2b955-749a-3f29-99e0-aec666f802a2";
        public const string FormDesignerPackageGuidString = "3a18429a-bbea-455f-b0c1-7a7a70494799";
        public const string FormDesignerPartGuidString = "0b6c8a65-e172-4196-a2b6-abd64ebd96d6";
        /// <summary>
        /// Written in uppercase hex while the others are lowercase; Guid parsing ignores case, so
        /// the parsed value does not depend on it.
        /// </summary>
        public const string WorkWithDevicesGuidString = "15CF49B5-FC38-4899-91B5-395D02D79889";

        /// <summary>
        /// new Guid(string) runs while the type initializes. A malformed string in any of these
        /// fields throws there, and the failure then shows up as a TypeInitializationException on
        /// later reads of the static fields of Constants, not only this one.
        /// </summary>
        public static readonly Guid ObjectDesignerPackageGuid = new Guid(ObjectDesignerPackageGuidString);

        public static readonly Guid TALTALINMenuGUID = new Guid(TALTALINMenuGuidString);
        public static readonly Guid TALTALINEntityServicesGUID = new Guid(TALTALINEntityServicesGuidString);
        public static readonly Guid TALTALINTrnFormGUID = new Guid(TALTALINTrnFormGuidString);
        public static readonly Guid TALTALINPromptGUID = new Guid(TALTALINPromptGuidString);

        public static readonly Guid WebPanelDesignerGeneratorGUID = new Guid(WebPanelDesignerGeneratorGuidString);
        public static readonly Guid SDDesignerGeneratorGUID = new Guid(SDDesignerGeneratorGuidString);

        public static readonly Guid TALTALINGeneralSettingsGUID = new Guid(TALTALINGeneralSettingsGuidString);

        public static readonly Guid FormDesignerPackageGUID = new Guid(FormDesignerPackageGuidString);
        public static readonly Guid FormDesignerPartGUID = new Guid(FormDesignerPartGuidString);
        
        public static readonly Guid WorkWithDevicesGuid = new Guid(WorkWithDevicesGuidString);
        /// <summary>
        /// Parsed from an inline literal with no matching const string. Its text form is therefore
        /// only available through ToString, which writes lowercase hex, unlike the literal.
        /// </summary>
        public static readonly Guid GXOutputToolBarGUID = new Guid("59CE53BC-F419-402b-AC09-AC275ED21AB9");
        #endregion

        #region UpdatePanels constants
        /// <summary>
        /// Reads FormDesignerPackageGUID, which is declared above. Static readonly initializers run
        /// in textual order, so if this line moved above that field, the key would be built with
        /// Guid.Empty instead of the package GUID.
        /// </summary>
        public static readonly CommandKey UpdateWebPanelsCommand = new CommandKey(FormDesignerPackageGUID, "UpdatePanels");
        #endregion

        #region AuditUIPackage

        public const string AuditUIPackageGuidString = "bf5ce710-6999-4e70-9ed8-a8ac4017827d";
        /// <summary>
        /// Declaring the const string first is not required for this field. Consts are fixed at
        /// compile time, so only the order between two static readonly fields matters.
        /// </summary>
        public static readonly Guid AuditUIPackageGUID = new Guid(AuditUIPackageGuidString);
        public const string AuditTransactionSelectorToolWindowGuidString = "91704b9b-418f-3020-826f-2d2fce3b4e24";
        public static readonly Guid AuditTransactionSelectorToolWindowGUID = new Guid(AuditTransactionSelectorToolWindowGuidString);
        #endregion


        #region AuditSettings

        public const string AuditSettingsGuidString = "75a2b955-749a-3f29-99e0-aec666f802a0";
        public const string AuditSettingsObjectDescriptorName = "K2Baudit";
        public static readonly Guid AuditSettingsGUID = new Guid(AuditSettingsGuidString);
        public const string AuditSettingsObjectName = "Settings";
        public const string AuditSettingsObjectDescription = "TALTALIN Audit";

        /// <summary>
        /// Built from the name "Settings" and AuditSettingsGUID, which is declared above it. The
        /// same textual-order rule applies: placed before that field, the definition would carry
        /// Guid.Empty.
        /// </summary>
        public static ObjectDefinition AuditSettingsObject = new ObjectDefinition(AuditSettingsObjectName, AuditSettingsGUID);
        #endregion

        #region Audit Package
        public const string AuditPackageGuidString = "644bb468-612e-480d-baec-c2510b4c9c85";
        public static readonly Guid AuditPackageGUID = new Guid(AuditPackageGuidString);
        #endregion

        #region UserPreferences Constants
        /// <summary>
        /// Backslash-separated category path. AuditVersionRootCategory repeats this text and adds
        /// one more segment, so renaming the root means editing both strings.
        /// </summary>
        public const string ToolsVersionRootCategory = @"Version\LanviRa";
        public const string AuditVersionRootCategory = @"Version\LanviRa\TALTALIN Audit";
        #endregion

        #region Product names
        public const string LanviRaProductName = "TALTALIN Tools";
        public const string AuditProductName = "TALTALIN Audit";
        public const string ActivityLogProductName = "TALTALIN Activity Log";
        public const string ActivityLogAnalyzerProductName = "TALTALIN Activity Log Analyzer";
        #endregion //productName
        #region activitylog constants

        public const string ActivityLogPropertiesRelativeCategory = "TALTALIN Activity Log";
        /// <summary>
        /// Const concatenation happens at compile time. The result is "Object\TALTALIN Activity
        /// Log", so renaming the relative category also moves this full path.
        /// </summary>
        public const string ActivityLogPropertiesCategory = @"Object\" + ActivityLogPropertiesRelativeCategory;

        /// <summary>
        /// The activity log constants come in groups per property: a name, a display name and a
        /// description. This first property is the exception, with no description but with the
        /// extra OldActivityLogPropertyName.
        /// </summary>
        public const string ActivityLogPropertyName = "TALTALINActivityLog";
        public const string OldActivityLogPropertyName = "ActivityLogValue";
        public const string ActivityLogPropertyDisplayName = "Activity log";

        public const string ActivityLogDefaultItemsPropertyName = "TALTALINActivityLogDefaultItems";
        public const string ActivityLogDefaultItemsPropertyDisplayName = "Activity log default items";
        public const string ActivityLogDefaultItemsPropertyDescription = "Choose what items are added to the log entry by default.";

        public const string ActivityLogItemsPropertyName = "TALTALINActivityLogItems";
        public const string ActivityLogItemsPropertyDisplayName = "Activity log items";
        public const string ActivityLogItemsPropertyDescription = "Type in the items that must be added to the log entry.";

        public const string ActivityLogClassPropertyName = "TALTALINActivityLogClass";
        public const string ActivityLogClassPropertyDisplayName = "Activity log class";
        public const string ActivityLogClassPropertyDescription = "Select the class for activity log entries.";

        #endregion

        #region Strings

        /// <summary>
        /// A relative path inside a verbatim string, so the backslash is literal. ToolsDirectory
        /// reads it on each get, so being declared below that property has no effect on its value.
        /// </summary>
        public const string ToolsRelativeDirectory = @"Packages\LanviRa";

        public const string BasicLayoutWebName = "BasicLayoutWeb";

        public const string LayoutTypePropertyName = "LanviRa_LayoutType";
        /// <summary>
        /// A bare file name with no directory, so callers have to combine it with a folder
        /// themselves. Unlike its neighbours it is static readonly, not const, so the value is read
        /// at run time instead of being copied into callers.
        /// </summary>
        public static readonly string previewStaticMapsFile = "PreviewStaticMaps.xml";
        public const string ImageObjectHtmlAttribute = "data-gx-imageobject";

        #endregion

        #region Global Events

        public static readonly System.Guid GlobalEventsGUID = new System.Guid("b85f805c-135e-4b7d-a3aa-54051411d409");

        #endregion

        #region GeneXus Enums

        /// <summary>
        /// Values start at 1, so default(GXBooleanProperty), an uninitialized field of this type or
        /// a cast from 0 gives a value that is neither True nor False. Code that reads this enum
        /// has to treat 0 as a third case.
        /// </summary>
        public enum GXBooleanProperty
        {
            True = 1,
            False = 2
        }

        /// <summary>
        /// No explicit values, so members are numbered 0 to 10 in declaration order: WorkWith is 0
        /// and also the default, and ImportPreview is 10. Inserting or reordering a member shifts
        /// every later number, which changes meaning wherever these values are stored as integers.
        /// </summary>
        public enum LayoutType_Enum
        {
            WorkWith,
            EntityManager,
            General,
            SubWorkWith,
            TwoPaneWorkWith,
            TwoPaneSubWorkWith,
            Prompt,
            WebPanelDesigner,
            WizardLayout,
            GridSettings,	
            ImportPreview
        }

        /// <summary>
        /// Explicit values with gaps, for example 12 to 15 and 18 to 26. Casting an integer that is
        /// not listed, such as 13, still gives a Generators value, just an unnamed one;
        /// Enum.IsDefined tells the two apart.
        /// </summary>
        public enum Generators
        {
            JavaWin = 11,
            JavaWeb = 12,
            CSharpWeb = 15,
            CSharpWin = 18,
            SmartDevices = 26,
            ObjectiveC = 27,
            Android = 28,
            JavaScript = 29
        }
        #endregion //GX Enums

        #region Themes
        public static readonly string AnyThemeName = "Any";
        #endregion

        #region Class names
        public class ControlPrefix
        {
            /// <summary>
            /// Holds the same text as ClassNames.AttributeContainer. The two fields are separate,
            /// so a change to one does not reach the other.
            /// </summary>
            public static readonly string AttributeContainerTable = "LanviRaTable_AttributeContainer";
            public static readonly string VariableContainerTable = "LanviRaTable_VariableContainer";
        }
        public static class ColorsContants
        { 
            public const string LanviRaAccentColor_Name = "LanviRa_AccentColor";
            /// <summary>
            /// The three-argument Color.FromArgb takes red, green and blue and sets alpha to 255,
            /// so this is the opaque colour (1, 159, 12).
            /// </summary>
            public static readonly System.Drawing.Color LanviRaAccentColor_PreviewImageValue = Color.FromArgb(1, 159, 12);
        }
        #endregion //Class names

        #region Images names
        public class ImageNames
        {
            public const string Calendar = "calendar";
            public const string NotificationActive = "TALTALINNotificationsActive";

            public const string SDLoginLogo = "SDLoginLogo";
            public const string RemoveSelectedItemImage = "LanviRaDeleteSelectedItem";
        }
        #endregion //Image names
        #region External objects names
        public class ExternalObjects
        {
            public const string K2BT_JavaScriptWindowObject = "K2BT_JavaScriptWindowObject";
        }
        #endregion //External objects names
        #region Event name prefix
        public class EventNamePrefix
        {
            public const string ToggleGridViewPrefix = "ToggleContentView_";
        }
        #endregion //Event name prefix

        #region Default Themes
        /// <summary>
        /// Because this class has an explicit static constructor, its fields are filled on first
        /// access to the class and not earlier.
        /// </summary>
        public static class DefaultThemes
        {
            public static readonly string FlatTheme;
            /// <summary>
            /// readonly only stops the arrays from being replaced. Their elements can still be
            /// written, and every caller shares the same array instances.
            /// </summary>
            public static readonly string[] ModernThemes;
            public static readonly string[] FlatThemes;
            public static readonly string[] OrionThemes;

            static DefaultThemes()
            {
                // Must run before FlatThemes is built, because that array takes FlatTheme as its
                // first element. If the assignments were swapped, the first element would be null.
                FlatTheme = "TALTALINFlat";
                ModernThemes = new string[] { "TALTALINModern", "TALTALINModernBlue", "TALTALINModernBordeaux", "TALTALINModernGrey" };
                OrionThemes = new string[] { "TALTALINOrionDS", "TALTALINOrion" };
                // Starts with FlatTheme, so a membership test on this array also matches the plain
                // flat theme name.
                FlatThemes = new string[] { FlatTheme, "TALTALINFlatBlue", "TALTALINFlatBlue", "TALTALINFlatGreen", "TALTALINFlatCompact", "TALTALINFlatCompactBlue", "TALTALINFlatCompactBordeaux", "TALTALINFlatCompactGreen" };
            }
        }
        #endregion //Default Themes

        #region Attribute names

        public static class WebAttributeNames
        {
            public const string UserControl = "ucw";
            public const string ControlName = "controlName";
        }

        #endregion

        #region Properties
        public class PropertyNames
        {
            public const string AuditKbRole = "TALTALINAuditKbRole";
            public const string ActivityLogKbRole = "TALTALINActivityLogKbRole";

            public const string RowSelection = "RowSelection";
            public const string Layout = "Layout";

            public const string AutoResize = "AutoResize";
            public const string AutoResizeType = "AutoResizeType";
            public const string Width = "Width";
            public const string Height = "Height";
        }
        #endregion

        #region Property Categories
        public class PropertyCategories
        {
            public const string Appearance = "Appearance";

            /// <summary>
            /// A protected constructor blocks `new PropertyCategories()` from outside while still
            /// letting other classes derive from it; the members are consts and need no instance
            /// anyway.
            /// </summary>
            protected PropertyCategories()
            {
            }
        }
        #endregion

        #region Class Name Constants
        public static class ClassNames
        {
            public const string SimpleGrid = "K2BT_SG";
            public const string NoGridArea = "K2BT_NGA";
            public const string SameCellMultipleItemsContainer = "K2BT_CellMultipleItems";
            public const string SameCellDescripionLeft = "K2BT_CellDescriptionLeft";
            public const string MultipleFilterComboGrid = "K2BT_MFCL";
            public const string MultipleFilterListGrid = "K2BT_MFLG";
            public const string MultipleFilterComboDownArrow = "K2BT_MFCDA";
            public const string DateRangeFilterMainDefinitionTable = "K2BT_DRFMDT";

            public const string AttributeContainer = "LanviRaTable_AttributeContainer";
            public const string AttributeWithTopLabelContainer = "LanviRaTable_TopAttributeContainer";
            public const string MainAttributeWithLeftLabelContainer = "K2BT_LeftAttributeContainer";
            public const string AttributeWithLeftLabelContainer = "K2BT_DescriptionLeftFieldContainer";
            public const string ImageAction = "Image_Action";
            public const string NotificationsTobble = "K2BT_NotificationToggle";
            public const string SideLabel = "SideLabel";
            public const string LeftLabel = "LeftLabel";
            public const string RightLabel = "RightLabel";
            public const string AttributeRequiredLabel = "Attribute_RequiredLabel";
            public const string LabelLeft = "K2BT_LabelLeft";
            public const string LabelTop = "K2BT_LabelTop";
            public const string K2BT_TagsCollectionFilter_SelectContainer = "K2BT_TagsCollectionFilter_SelectContainer";
            public const string AttributeWithSeparateTopDescriptionContainer = "K2BT_FormGroup";
            public const string RangeFilterListManual = "K2BT_RangeFilterListManual";
            public const string ListViewerItemSelected = "K2BT_ListViewerItemSelected";

            public const string PrimaryButton = "LanviRaButton_MainAction";
            public const string SecondaryButton = "Button_Standard";
            public const string TertiaryButton = "LanviRaButton_MinimalAction";
            public const string SideTextContainerTable = "LanviRaTable_SideTextContainer";
            public const string ActionColumn = "ActionColumn";

        }

        #endregion

        #region Domain Name Constants

        public static class Domains
        {
            public const string LargeId = "LanviRa.K2BT_LargeId";
            public const string ObjectName = "GeneXus.ObjectName";
        }

        #endregion

        #region Entity Services Constants

        public static class EntityServicesNode
        {
            public const string Action = "action";
        }

        #endregion

        #region Keywords in names

        /// <summary>
        /// Keywords that can be in user defined name to makes TALTALIN define the final object name at that place. 
        /// </summary>
        public static class KeywordsInName
        {
            /// <summary>
            /// The angle brackets are part of the literal, so a search or replace on a user-defined
            /// name has to match the whole "&lt;ObjectName&gt;" text, brackets included.
            /// </summary>
            public const string ObjectName = "<ObjectName>";
        }

        #endregion

        #region Messages
        public static class Messages
        {
            /// <summary>
            /// Both aggregation message names below begin with this prefix, so a check that a name
            /// starts with LanviRaPrefix accepts them.
            /// </summary>
            public const string LanviRaPrefix = "K2BT_";
            public const string GridAggregationSum = "K2BT_ColumnAggregation_Sum";
            public const string GridAggregationAverage = "K2BT_ColumnAggregation_Average";
        }
        #endregion

        #region Activity Log constants

        public static class ActivityLog
        {
            /// <summary>
            /// ActivityLog.EntryClassDomain builds its name from this value, so renaming the module
            /// also renames that domain.
            /// </summary>
            public const string ModuleName = "TALTALINLog";
            /// <summary>
            /// The name is built from ModuleName, so it resolves to "TALTALINLog.EntryClass". The
            /// definition is typed with the GUID of the Domain object type. ModuleName is a const,
            /// so it is set before this static field initializes.
            /// </summary>
            public static readonly ObjectDefinition EntryClassDomain = new ObjectDefinition(ModuleName + ".EntryClass", typeof(Domain).GUID);
        }
        #endregion

        #region Events
        public static class EventNames
        {
            public const string Event = "Event";
            public const string OnClick = "onClickEvent";
            public const string SaveGridSettings = "SaveGridSettings";
        }
        #endregion

        #region Audit constants
        public static class TALTALINAudit
        {
            /// <summary>
            /// Separate from ActivityLog.ModuleName, so the audit and log modules have different
            /// names even though both classes use the same member name.
            /// </summary>
            public const string ModuleName = "TALTALINAudit";
        }
        #endregion

        #region Global Events
        public static class GlobalEvents
        {
            /// <summary>
            /// These are plain string names. They have no link to GlobalEventsGUID, and nothing in
            /// this class ties the two together.
            /// </summary>
            public const string RefreshEntityManager = "K2BT_RefreshEntityManager";
            public const string WizardNext = "TALTALIN_WizardNext";

            public const string NewCommentsAvailable = "K2BT_NewCommentsAvailable";
            public const string ThreadDeleted = "K2BT_ThreadDeleted";
            public const string ThreadResolved = "K2BT_ThreadResolved";

            public const string ModalConfirmed = "K2BT_ModalConfirmed";
            public const string ModalCancelled = "K2BT_ModalCancelled";
            /// <summary>
            /// Nested inside GlobalEvents, beside ModalConfirmed and ModalCancelled, so it is
            /// reached as Constants.GlobalEvents.ModalEventsParameters.
            /// </summary>
            public static class ModalEventsParameters
            {
                public const string ProgramName = "ProgramName";
                public const string ReturnValues = "ReturnValues";
            }
        }

        #endregion
    }
}
