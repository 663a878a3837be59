/*
 * Code-behind for a WPF window. Its constructor only loads the XAML-defined layout through
 * InitializeComponent, and it holds no state or logic of its own.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace UiPath.Studio.Plugin.Workflow.Business.DataManager.Views;

[ExcludeFromCodeCoverage]
public partial class SearchNamespaceView : Window
{
    [SuppressMessage("Usage", "CA2214:Do not call overridable methods in constructors", Justification = "InitializeComponent is expected to be called in a constructor.")]
    public SearchNamespaceView()
    {
        InitializeComponent();
    }
}
