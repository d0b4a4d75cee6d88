/*
 * Defines action-name constants, a list of the ones counted as standard, and mappings from action
 * names to security activity names. SecurityActivityType folds related actions into one activity
 * name. IsStandardSecurityActivity accepts both raw action names and the "List" name that this
 * mapping produces.
 */
using System.Linq;

namespace LanviRa.Utils
{
    public static class StandardAction
    {
        public const string Insert = "Insert";
        public const string Update = "Update";
        public const string Delete = "Delete";
        public const string MultipleDelete = "MultipleDelete";
        public const string Display = "Display";
        public const string DisplayDA = "LanviRa_Reserved_DisplayDA";
        public const string Export = "Export";
        public const string ExportToCsv = "ExportToCsv";
        public const string ImportFromCsv = "ImportFromCsv";
        public const string Report = "Report";
        public const string Refresh = "Refresh";
        public const string TwoPaneUpdate = "LanviRa_TwoPaneUpdate";
        public const string TwoPaneDelete = "LanviRa_TwoPaneDelete";
        public const string InlineSave = "LanviRa_InlineSave";
        public const string InlineCancel = "LanviRa_InlineCancel";
        // ReSharper disable InconsistentNaming

        public static readonly string[] All =
        {
            Insert, Update, Delete, Display, Export, Report, Refresh,
            DisplayDA
        };

        /// <summary>
        /// This only matches the eight names in All. MultipleDelete, ExportToCsv, ImportFromCsv and
        /// the TwoPane and Inline actions return false, and so does null.
        /// </summary>
        public static bool IsStandard(string name)
        {
            return All.Contains(name);
        }

        /// <summary>
        /// Variants collapse onto a base activity. For example, TwoPaneUpdate gives "Update",
        /// MultipleDelete gives "Delete", and Export, ExportToCsv and Report all give "List".
        /// </summary>
        public static string SecurityActivityType(string actionName)
        {
            switch (actionName)
            {
                case Insert: return Insert;
                case TwoPaneUpdate:
                case Update: return Update;
                case Delete: return Delete;
                case TwoPaneDelete: return Delete;
                case MultipleDelete: return Delete;
                case Display: return Display;
                case DisplayDA: return Display;
                case Export:
                case ExportToCsv:
                case Report: return "List";
            }

            // Any unlisted name lands here and gets an empty string, including Refresh,
            // ImportFromCsv, the Inline actions and null.
            return "";

        }

        public static bool IsStandardSecurityActivity(string activity)
        {
            switch (activity)
            {
                case Insert: return true;
                case TwoPaneUpdate:
                case Update: return true;
                case Delete: return true;
                case TwoPaneDelete: return true;
                case Display: return true;
                case DisplayDA: return true;
                case Export:
                case ExportToCsv:
                case Report:
                // "List" is not an action constant. It is accepted so that the output of
                // SecurityActivityType for Export, ExportToCsv or Report also passes.
                case "List": return true;
            }

            return false;
        }
    }
}
