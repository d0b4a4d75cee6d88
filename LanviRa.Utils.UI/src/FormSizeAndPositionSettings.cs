/*
 * Saves and restores a window's location, size and maximized or minimized state through the
 * UserSettings base, under a FormSettings element tied to the form name. Save takes the live
 * bounds of a normal window, or RestoreBounds otherwise, and passes a Settings.FormSettings to
 * SetSettings. Restore reads it back with GetSettings, applies it, and falls back to the default
 * location when no screen shows the window. Both methods swallow any exception.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        /// <summary>
        /// The settings of one form, kept as a FormSettings element with the form's name.
        /// </summary>
        public FormSizeAndPositionSettings(string formName) : base("FormSettings", formName)
        {
        }

        public void Restore(Form form)
        {
            try
            {
                Settings.FormSettings settings = GetSettings<Settings.FormSettings>();

                // A result equal to EmptyFormSettings means nothing was stored, so the form keeps
                // its designer start position.
                if (settings.Equals(Settings.EmptyFormSettings))
                {
                    // nothing to restore
                    return;
                }

                // Without Manual, the StartPosition setting decides where the form appears when
                // shown, and the stored Location would not be used.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY);

                // Size and state are applied only to forms the user can resize, maximize or
                // minimize, so fixed-size dialogs keep their designed size.
                if (form.MaximizeBox || form.MinimizeBox || form.FormBorderStyle == FormBorderStyle.Sizable || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                {
                    form.Size = new Size(settings.Position.Width, settings.Position.Height);

                    if (settings.Position.Maximized)
                    {
                        form.WindowState = FormWindowState.Maximized;
                    }

                    // If both flags are stored as true, Minimized wins because it is assigned
                    // last.
                    if (settings.Position.Minimized)
                    {
                        form.WindowState = FormWindowState.Minimized;
                    }
                }

                // For example, a location of X=2500 saved on a second monitor that is no longer
                // attached meets no working area, so Windows picks the position instead.
                if (!IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
                {
                    // if for any reason the form would be moved out of the screens borders, we reset to a default position
                    form.StartPosition = FormStartPosition.WindowsDefaultLocation;
                }
            }
            catch(Exception )
            {
                // NOTE: As we restore the position as of user setting we do not throw exception here 
            }
        }

        private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                // Any overlap, even one pixel, counts as visible.
                if (screen.WorkingArea.IntersectsWith(rect))
                {
                    return true;
                }
            }

            return false;
        }

        public void Save(Form form)
        {
            Point pos;
            Size size;
            Rectangle rect;


            try
            {
                var setting = new Settings.FormSettings();
                setting.Name = NameAttributeValue;

                if(form.WindowState == FormWindowState.Normal)
                {
                    pos = form.Location;
                    size = form.Size;
                    setting.Position.Maximized = false;
                    setting.Position.Minimized = false;
                }
                else 
                {
                    // While maximized or minimized, Location and Size describe that state, so
                    // RestoreBounds supplies the normal bounds to come back to.
                    rect = form.RestoreBounds;
                    pos = rect.Location;
                    if (form.WindowState == FormWindowState.Maximized)
                    {
                        setting.Position.Maximized = true;
                        setting.Position.Minimized = false;
                    }
                    else if (form.WindowState == FormWindowState.Minimized)
                    {
                        setting.Position.Maximized = false;
                        setting.Position.Minimized = true;
                    }
                }

                if(form.WindowState == FormWindowState.Normal)
                {
                    size = form.Size;
                }
                else
                {
                    rect = form.RestoreBounds;
                    size = rect.Size;
                }

                setting.Position.LocationX = pos.X;
                setting.Position.LocationY = pos.Y;
                setting.Position.Width = size.Width;
                setting.Position.Height = size.Height;

                this.SetSettings(setting);
            }
            catch (Exception)
            {
                // NOTE: As we store the position as of user setting we do not throw exception here 
            }
        }
    }
}
