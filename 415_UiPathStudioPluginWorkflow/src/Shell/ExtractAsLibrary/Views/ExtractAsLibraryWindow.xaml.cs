/*
 * Code-behind for the extract-as-library dialog window; its constructor only loads the
 * XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.Views;

/// <summary>
/// Interaction logic for ExtractAsLibraryWindow.xaml
/// </summary>
internal partial class ExtractAsLibraryWindow : BaseWindow
{
    public ExtractAsLibraryWindow()
    {
        InitializeComponent();
    }
}
