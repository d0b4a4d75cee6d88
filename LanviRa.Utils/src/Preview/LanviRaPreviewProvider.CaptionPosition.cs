/*
 * Nests caption placement options, fixed at values 0 to 2, in the preview provider.
 */
namespace LanviRa.Utils.Preview
{
    public partial class LanviRaPreviewProvider
    {
        #region Enums
        public enum CaptionPosition
        {
            Left=0,
            Top=1,
            None=2
        }
        #endregion
    }
}
