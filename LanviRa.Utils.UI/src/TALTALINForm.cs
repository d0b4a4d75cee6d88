using System;
using System.Windows.Forms;

namespace LanviRa.Utils.UI
{
    /// <summary>
    /// The base of the tools' forms: a form that comes back at the size and place the user left it.
    /// </summary>
    public class TALTALINForm : Form
    {
        private FormSizeAndPositionSettings SizeAndPosition
        {
            get { return new FormSizeAndPositionSettings(GetType().FullName); }
        }

        protected override void OnLoad(EventArgs e)
        {
            SizeAndPosition.Restore(this);
            base.OnLoad(e);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            SizeAndPosition.Save(this);
            base.OnFormClosing(e);
        }
    }
}
