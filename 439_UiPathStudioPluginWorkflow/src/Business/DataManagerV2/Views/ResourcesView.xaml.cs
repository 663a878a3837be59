using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.Business.DataManagerV2.Views;

/// <summary>
/// Interaction logic for ResourcesView.xaml
/// </summary>
public partial class ResourcesView : UserControl
{
    /// <summary>
    /// Stub view: loads an empty XAML user control and does nothing else.
    /// </summary>
    public ResourcesView()
    {
        InitializeComponent();
    }
}
