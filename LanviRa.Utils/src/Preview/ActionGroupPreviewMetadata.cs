/*
 * Holds an action group's preview caption and its item list.
 */
namespace LanviRa.Utils.Preview
{
    public class ActionGroupPreviewMetadata
    {
        private string caption;
        public string Caption { get => caption; set => caption = value; }
        private System.Collections.Generic.List<ActionGroupItemPreviewMetadata> actionGroupItemPreviewMetadata;
        /// <summary>
        /// Items is null until assigned; the getter returns the stored list itself.
        /// </summary>
        public System.Collections.Generic.List<ActionGroupItemPreviewMetadata> Items { get => actionGroupItemPreviewMetadata; set => actionGroupItemPreviewMetadata = value; }
    }
}
