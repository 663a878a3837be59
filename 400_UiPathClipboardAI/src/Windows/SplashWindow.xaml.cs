/*
 * Splash screen that shows the display version, with " Community Edition" added in preview mode.
 */
using System.Windows;

using UiPath.UIAutomationNext;

namespace UiPath.ClipboardAI.Windows;

internal partial class SplashWindow : Window
{
    public SplashWindow(bool isPreview)
    {
        InitializeComponent();
        var version = $"Version {AppSettings.DisplayVersion}";
        if (isPreview) version += " Community Edition";
        VersionLabel.Content = version;
    }
}
