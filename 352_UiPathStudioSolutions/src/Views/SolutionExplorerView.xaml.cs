using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using UiPath.Studio.App.Desktop.Trees;

namespace UiPath.Studio.Solutions.Views
{
    /// <summary>
    /// The solution explorer's panel: the tree of its view model with a search box.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class SolutionExplorerView : UserControl
    {
        public SolutionExplorerView(IGenericTreeViewModel treeViewModel)
        {
            InitializeComponent();
            DataContext = treeViewModel;
        }
    }
}
