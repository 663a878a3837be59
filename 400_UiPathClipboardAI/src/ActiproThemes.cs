using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using ActiproSoftware.Products;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Themes;
using UiPath.Shared.Recorder.Design.Extensions;
using UiPath.UIAutomationNext.Activities.Design.Services;

namespace UiPath.ClipboardAI
{
    /// <summary>
    /// Initializer class that sets the theme for the application.
    /// </summary>
    internal static class ActiproThemes
    {
        /// <summary>
        /// Dark Theme Resource Uri.
        /// </summary>
        private static readonly string DarkThemeResourcesUri = $"pack://application:,,,/{Assembly.GetExecutingAssembly().FullName};component/Themes/DarkBrushes.xaml";

        /// <summary>
        /// Light Theme Resource Uri.
        /// </summary>
        private static readonly string LightThemeResourcesUri = $"pack://application:,,,/{Assembly.GetExecutingAssembly().FullName};component/Themes/LightBrushes.xaml";

        /// <summary>
        /// Initializes the theme of the application.
        /// </summary>
        /// <param name="theme">New theme: 'Light' or 'Dark' value.</param>
        public static void Initialize(string theme)
        {
            RegisterActiPro();
            SetTheme(theme);
        }

        /// <summary>
        /// Sets new theme for the application.
        /// </summary>
        /// <param name="theme">New theme: 'Light' or 'Dark' value.</param>
        private static void SetTheme(string theme)
        {
#if DEVCFG
            var isDevelopment = true;
#else
            var isDevelopment = false;
#endif
            if (theme == "Dark")
            {
                ThemeManager.AreNativeThemesEnabled = true;
                ThemeManager.CurrentTheme = ThemeNames.MetroDark;
                ThemeService.Initialize(ThemeType.Dark, isDevelopment);
                AddDarkThemeWindowLoadedEvent();
                LoadResourceDictionary(DarkThemeResourcesUri);
            }
            else
            {
                ThemeManager.AreNativeThemesEnabled = true;
                ThemeManager.CurrentTheme = ThemeNames.Office2010Blue;
                ThemeService.Initialize(ThemeType.Light, isDevelopment);
                LoadResourceDictionary(LightThemeResourcesUri);
            }
        }

        /// <summary>
        /// Loads new theme resources.
        /// </summary>
        /// <param name="resourceUri">Resources uri.</param>
        private static void LoadResourceDictionary(string resourceUri)
        {
            try
            {
                Uri uri = new Uri(resourceUri);
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = uri });
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Adds Window's Loaded event listener for setting the dark theme.
        /// </summary>
        private static void AddDarkThemeWindowLoadedEvent()
        {
            EventManager.RegisterClassHandler(typeof(Window), FrameworkElement.LoadedEvent, new RoutedEventHandler(OnWindowLoadedDarkTheme));
        }

        /// <summary>
        /// Set the window chrome if the sender parameter is an implementation of Window. Set the foreground and background of the window.
        /// Wait that chrome icons are initialized and window is visible.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event data.</param>
        private static void OnWindowLoadedDarkTheme(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is not Window window)
                {
                    return;
                }

                if (CheckExistingWindowChrome(sender))
                {
                    return;
                }

                var senderType = window.GetType();
                if (senderType.FullName.StartsWith("ActiproSoftware") && senderType.Name == "WindowChromeShadow")
                {
                    return;
                }

                if (senderType.FullName.StartsWith("Microsoft.VisualStudio.Services") && senderType.Name == "BrowserWindow")
                {
                    return;
                }

                if (window.Foreground != Brushes.Transparent)
                {
                    window.Foreground = Application.Current.TryFindResource(AssetResourceKeys.WindowForegroundNormalBrushKey) as SolidColorBrush;
                }

                if (window.Background == Brushes.Transparent || window.Background == null)
                {
                    return;
                }

                window.Background = Application.Current.TryFindResource(AssetResourceKeys.WindowBackgroundNormalBrushKey) as SolidColorBrush;

                WindowChrome.SetChrome(window, new WindowChrome());
                AttachWindowClosedEvent(window);

                WaitChromeInitialized(window);
            }
            catch (Exception exc)
            {
                Trace.TraceError(exc.ToString());
            }
        }

        /// <summary>
        /// Waits that chrome icons are initialized and the window is visible.
        /// </summary>
        /// <param name="window">Window that is supposed to be visible.</param>
        private static void WaitChromeInitialized(Window window)
        {
            DispatcherPriority[] priorities =
            {
                DispatcherPriority.Render, DispatcherPriority.Loaded, DispatcherPriority.Input
            };

            foreach (var priority in priorities)
            {
                Application.Current.Dispatcher.Invoke(() =>
                { }, priority);

                if (window.Content is not DependencyObject content || content.GetParent<Window>() is not null)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Checks if window chrome is set already; possible sender types: Window, RibbonWindow, BrowserWindow, WindowsChromeShadow.
        /// </summary>
        /// <param name="sender">Sender parameter of the event.</param>
        /// <returns>True if window chrome is setup; otherwise, false.</returns>
        private static bool CheckExistingWindowChrome(object sender)
        {
            try
            {
                if (sender is not Window window)
                {
                    return false;
                }

                if (window is RibbonWindow || WindowChrome.GetChrome(window) != null)
                {
                    AttachWindowClosedEvent(window);
                    Application.Current.Dispatcher.Invoke(() => { }, DispatcherPriority.DataBind);
                    return true;
                }
            }
            catch (Exception exc)
            {
                Trace.TraceError(exc.ToString());
            }

            return false;
        }

        /// <summary>
        /// Attaches Closed event to the chrome window handling clearing of Window chrome.
        /// </summary>
        /// <param name="window">Chrome window instance.</param>
        private static void AttachWindowClosedEvent(Window window)
        {
            window.Closed += OnChromeWindowClosed;
        }

        /// <summary>
        /// Closed event handler for Window instances with the WindowChrome property.
        /// </summary>
        /// <param name="sender">Chrome window instance.</param>
        /// <param name="e">Closed event args.</param>
        private static void OnChromeWindowClosed(object sender, EventArgs e)
        {
            Window window = (Window)sender;
            window.Closed -= OnChromeWindowClosed;

            try
            {
                // otherwise, ChromeRendererBase throws an exception because it has non-null hosts count
                WindowChrome.SetChrome(window, null);
            }
            catch (Exception exc)
            {
                Trace.TraceError(exc.ToString());
            }
        }

        /// <summary>
        /// Registers active pro with the hard coded license.
        /// </summary>
        private static void RegisterActiPro()
        {
            var appName = "UiPath";
            var license = "ACTIPRO-LICENSE-KEY-PLACEHOLDER";
            ActiproLicenseManager.RegisterLicense(appName, license);

            // This code is called only to elaborate if the 'proper' registration worked otherwise the exception is thrown.
            CheckActiProRegistration();
        }

        /// <summary>
        /// This code is called only to elaborate if the 'proper' registration in the RegisterActiPro worked otherwise the exception is thrown.
        /// </summary>
        private static void CheckActiProRegistration()
        {
            try
            {
                var methodInfo = typeof(ActiproLicenseManager).GetMethod("GetLicense", BindingFlags.Static | BindingFlags.NonPublic);
                if (methodInfo == null)
                {
                    return;
                }

                methodInfo.Invoke(null, new object[] { ActiproSoftware.Products.Ribbon.AssemblyInfo.Instance, LicenseManager.CurrentContext });
            }
            catch
            {
                // ignored
            }
        }
    }
}
