/*
 * Picks Light or Dark for the UI from, in order, a cached Studio theme, the live Studio designer
 * info, the Windows app theme in the registry, and finally Light. The cache is static and so is
 * shared by every instance.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;
using UiPath.Activities.Contracts;

namespace UiPath.TorvaVio.WPF.Theme
{
    internal class ApplicationThemeService
    {
        private static ApplicationTheme? s_studioTheme;
        private const string WindowsThemeValueName = "AppsUseLightTheme";
        private const string WindowsThemeKey = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";

        public static void CacheStudioTheme(ApplicationTheme theme) => s_studioTheme = theme;
        
        /// <summary>
        /// GetStudioTheme returns a value whenever the designer registry instance exists, so the
        /// Windows setting is read only when that instance is null or throws.
        /// </summary>
        public ApplicationTheme ComputeTheme() => s_studioTheme ?? GetStudioTheme() ?? GetWindowsTheme() ?? ApplicationTheme.Light;

        public ApplicationTheme? GetStudioTheme()
        {
            try
            {
                // Only the exact name Light maps to Light; any other name, or a missing Info,
                // gives Dark.
                return WorkflowDesignerContractRegistry.Instance != null ? ((WorkflowDesignerContractRegistry.Instance.Info?.CurrentTheme == nameof(ApplicationTheme.Light)) ? ApplicationTheme.Light : ApplicationTheme.Dark) : s_studioTheme;
            }
            catch (Exception e)
            {
                Trace.TraceWarning("Failed to determine whether the current Studio theme is dark or light with error: {0}", e);
                return s_studioTheme;
            }
        }

        public ApplicationTheme? GetWindowsTheme()
        {
            try
            {
                // 0 is Dark 
                // 1 is Light
                var lightTheme = Registry.GetValue(WindowsThemeKey, WindowsThemeValueName, "1")?.ToString().Equals("0", StringComparison.Ordinal) != true;
                // If the key is missing the value is null and the result is Light; only a stored 0
                // gives Dark.
                return lightTheme ? ApplicationTheme.Light : ApplicationTheme.Dark;
            }
            catch (Exception e)
            {
                Trace.TraceWarning("Failed to determine whether the current windows OS theme is dark or light with error: {0}", e);
                return null;
            }
        }

    }
}
