/*
 * Merges a light or dark colour resource dictionary into the application resources, chosen by the
 * theme that ApplicationThemeService reports. Attaching the behavior applies the built-in light
 * and dark pack URIs. SetupTheme can also be called with other paths, and SetupLightTheme adds the
 * light dictionary unconditionally. Each call appends another dictionary instead of replacing one,
 * and in WPF the dictionary merged last wins for any key defined in several.
 */
using System;
using Microsoft.Xaml.Behaviors;
using System.Windows;
using UiPath.TorvaVio.WPF.Theme;

namespace UiPath.TorvaVio.WPF.Behaviors
{
    internal class CustomThemeBehavior : Behavior<FrameworkElement>
    {
        private const string PathToRegexClassicThemeResources = "pack://application:,,,/UiPath.TorvaVio.WPF;component/Theme/LightThemeColors.xaml";
        private const string PathToRegexDarkThemeResources = "pack://application:,,,/UiPath.TorvaVio.WPF;component/Theme/DarkThemeColors.xaml";

        protected override void OnAttached()
        {
            SetupTheme(PathToRegexClassicThemeResources, PathToRegexDarkThemeResources);
        }

        public static void SetupTheme(string pathToClassicThemeResources,
            string pathToDarkThemeResources)
        {
            try
            {
                var themeService = new ApplicationThemeService();
                var studioTheme = themeService.GetStudioTheme();

                // Light and Dark each pick their own dictionary and return; no theme value, or any
                // other enum value, falls through to the classic dictionary below.
                if (studioTheme.HasValue)
                    switch (studioTheme.Value)
                    {
                        case ApplicationTheme.Light:
                            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
                            {
                                Source = new Uri(pathToClassicThemeResources, UriKind.Absolute)
                            });
                            return;

                        case ApplicationTheme.Dark:
                            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
                            {
                                Source = new Uri(pathToDarkThemeResources, UriKind.Absolute)
                            });
                            return;
                    }

                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
                {
                    Source = new Uri(pathToClassicThemeResources, UriKind.Absolute)
                });
            }
            catch (Exception ex)
            {
                // Any failure, such as a bad URI or a missing resource, is traced and swallowed,
                // so the application keeps whatever resources are already merged.
                System.Diagnostics.Trace.TraceError("Error loading custom theme: {0}", ex);
            }
        }

        /// <summary>
        /// Unlike SetupTheme, this has no try/catch, so a load failure reaches the caller.
        /// </summary>
        internal static void SetupLightTheme()
        {
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri(PathToRegexClassicThemeResources, UriKind.Absolute)
            });
        }
    }
}
