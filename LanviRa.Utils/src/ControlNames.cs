/*
 * Builds the fixed control names and prefixes used to locate page parts, some of them suffixed
 * with a code.
 */
namespace LanviRa.Utils
{
	public static class ControlNames
	{
		public const string MainFormTable = "MainTable";
		public const string MainGridContainer = "MainGrid_ResponsiveTable";
		/// <summary>
		/// For example, code "X" gives "MainGrid_ResponsiveTable_X".
		/// </summary>
		public static string GetMainGridContainer(string code)
		{
			return MainGridContainer + "_" + code;
		}

		public const string ComponentsSection = "ComponentsSection";

		public const string NotificationsComponent = "NotificationsComponent";

		public const string LayoutContentComponent = "LayoutContentComponent";

		public static string ComponentWebComponent(string code)
		{
			return "ComponentWC_" + code;
		}

		public const string PopOver_Prefix = "PopOver_";

		public const string RemoveSelectedItemPrefix = "RemoveSelectedItem_";
	}
}
