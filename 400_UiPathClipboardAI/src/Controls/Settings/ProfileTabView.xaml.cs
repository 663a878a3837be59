/*
 * Calls the profile view model's Loaded method whenever this tab raises Loaded; the handler stays
 * attached, so repeat loads call it again.
 */
namespace UiPath.ClipboardAI.Controls.Settings;

using System.Windows;

using UiPath.ClipboardAI.ViewModels.Settings;

/// <summary>
/// Interaction logic for ProfileTabView.xaml
/// </summary>
internal partial class ProfileTabView
{
    public ProfileTabView()
    {
        InitializeComponent();
        Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        ((ProfileTabViewModel)DataContext).Loaded();
    }
}
