using System;
using System.Windows;
using ActiproSoftware.Windows.Themes;

namespace UiPath.Studio.App.Activity
{
    /// <summary>
    /// What a workflow domain needs to show WPF content like the host does: an application object
    /// of its own, the host's theme, and the theme's resources on each window it opens.
    /// </summary>
    public static class CrossAppDomainUtils
    {
        private static bool s_windowLoadedHandlerRegistered;
        private static string s_windowThemeResourcesUri;

        /// <summary>
        /// Creates this domain's application object unless one exists; it stays alive until it is
        /// shut down explicitly, however many windows close.
        /// </summary>
        public static void MakeSureApplicationExists()
        {
            if (Application.Current == null)
            {
                new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            }
        }

        /// <summary>The controls of this domain take the theme of this key.</summary>
        public static void SetTheme(string themeKey)
        {
            if (!string.IsNullOrEmpty(themeKey))
            {
                ThemeManager.CurrentTheme = themeKey;
            }
        }

        public static void AddDarkThemeWindowLoadedEvent() => AddWindowLoadedEvent(ResourcePaths.DarkThemeResourcesUri);

        public static void AddLightThemeWindowLoadedEvent() => AddWindowLoadedEvent(ResourcePaths.LightThemeResourcesUri);

        /// <summary>
        /// Each window of this domain gets the theme's resources when it loads; a later call only
        /// changes which theme's resources that is.
        /// </summary>
        private static void AddWindowLoadedEvent(string themeResourcesUri)
        {
            s_windowThemeResourcesUri = themeResourcesUri;
            if (s_windowLoadedHandlerRegistered)
            {
                return;
            }

            EventManager.RegisterClassHandler(typeof(Window), FrameworkElement.LoadedEvent, new RoutedEventHandler(OnWindowLoaded));
            s_windowLoadedHandlerRegistered = true;
        }

        private static void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is Window window)
            {
                ThemeResources.TryMerge(window.Resources, s_windowThemeResourcesUri);
            }
        }
    }
}
