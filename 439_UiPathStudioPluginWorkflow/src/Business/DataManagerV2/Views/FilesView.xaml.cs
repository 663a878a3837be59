using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.Business.DataManagerV2.Views;

/// <summary>
/// Interaction logic for FilesView.xaml
/// </summary>
public partial class FilesView : UserControl
{
    /// <summary>
    /// This section has no content yet; the constructor only loads the empty XAML.
    /// </summary>
    public FilesView()
    {
        InitializeComponent();
    }
}
