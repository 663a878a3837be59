/*
 * Reports the current theme and UI culture to the page as a serialized settings object.
 */
using System;
using System.Diagnostics;

using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.Theme;

namespace UiPath.TorvaVio.ClassificationStation.Host.Local.Modules
{
    internal class UserSettingsModule
    {
        public string GetSettings()
        {
            try
            {
                // The theme is recomputed and the culture name is read from the current thread on
                // every call, so the values are never cached.
                var userSettings = new UserSettings
                {
                    Theme = new ApplicationThemeService().ComputeTheme(),
                    UiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name
                };
               
                return userSettings.SerializeToString();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
        }
    }
}
