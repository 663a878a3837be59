/*
 * Base form that stores its window placement in SessionSettings. Derived forms must call
 * InitSettings before SaveSettings, since _settings starts as null.
 */
using System.Drawing;
using System.Windows.Forms;

namespace UiPath.ChildSession.Client.UI
{
    public class RestorableForm : Form
    {
        protected SessionSettings _settings;

        protected void InitSettings(string settingsFileName, bool alwaysOnTopDefaultValue)
            => _settings = new SessionSettings(settingsFileName, alwaysOnTopDefaultValue);

        protected void SaveSettings()
        {
            // When the form is minimized or maximized, RestoreBounds supplies the normal-state
            // bounds.
            var windowPosition = WindowState == FormWindowState.Normal ? new Rectangle(Location, Size) : RestoreBounds;
            _settings.Data.WindowNormalPosition = windowPosition;
            _settings.Data.WindowMinimized = (WindowState == FormWindowState.Minimized);
            _settings.SaveSettings();
        }
    }
}
