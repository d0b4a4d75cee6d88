/*
 * Holds one preview item's variable name, caption and image as settable properties over private
 * fields, with no checks on values.
 */
using Jalnora.Genexus.Common.Objects;

namespace LanviRa.Utils.Preview
{
    public class ActionGroupItemPreviewMetadata
    {
        private string variableName;
        public string VariableName { get => variableName; set => variableName = value; }
        private string caption;
        public string Caption { get => caption; set => caption = value; }
        private Image image;
        public Image Image { get => image; set => image = value; }
    }
}
