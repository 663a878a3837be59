/*
 * Reports the current theme and UI culture name to the page as one serialized UserSettings object.
 */
using System;
using System.Diagnostics;
using System.Threading;
using UiPath.TorvaVio.Localization;
using UiPath.TorvaVio.ValidationStation.Properties;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.Theme;

namespace UiPath.TorvaVio.ValidationStation.Host.Local.Modules
{
    internal class UserSettingsModule
    {
        public string GetSettings()
        {
            try
            {
                // A new ApplicationThemeService is created to compute the theme on each call, and
                // the culture comes from the calling thread.
                var userSettings = new UserSettings
                {
                    Theme = new ApplicationThemeService().ComputeTheme(),
                    UiCulture = Thread.CurrentThread.CurrentUICulture.Name
                };

                return SerializationUtils.SerializeToString(userSettings);
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.ToString());
                throw;
            }
        }
    }
}
