using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;
using UiPath.Studio.Shared.Interfaces;

namespace UiPath.PackageExplorer.UI.Behaviors
{
    /// <summary>
    /// Opens a hyperlink's address through the app launcher when the hyperlink is clicked.
    /// </summary>
    public static class HyperlinkNavigateBehavior
    {
        public static Func<IAppLauncherService> AppLauncherServiceFunc { get; set; }

        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
            "IsEnabled", typeof(bool), typeof(HyperlinkNavigateBehavior), new PropertyMetadata(false, OnIsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject element) => (bool)element.GetValue(IsEnabledProperty);

        public static void SetIsEnabled(DependencyObject element, bool value) => element.SetValue(IsEnabledProperty, value);

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Hyperlink hyperlink)
            {
                hyperlink.RequestNavigate -= OnRequestNavigate;
                if ((bool)e.NewValue)
                {
                    hyperlink.RequestNavigate += OnRequestNavigate;
                }
            }
        }

        private static void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            AppLauncherServiceFunc?.Invoke()?.LaunchProcess(e.Uri.AbsoluteUri);
            e.Handled = true;
        }
    }
}
