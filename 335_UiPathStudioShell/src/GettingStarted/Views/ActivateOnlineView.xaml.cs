/*
 * Code-behind for the license key page, which moves keyboard focus to the license key text box
 * when the page loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Studio.Shell.GettingStarted.Views;

/// <summary>
/// Interaction logic for ActivateOnlineView.xaml
/// </summary>
public partial class ActivateOnlineView : IPageControl
{
    public ActivateOnlineView()
    {
        InitializeComponent();
    }

    private void EnterpriseActivationPage_Loaded(object sender, RoutedEventArgs e)
    {
        LicenseKeyTextBox.Focus();
    }
}
