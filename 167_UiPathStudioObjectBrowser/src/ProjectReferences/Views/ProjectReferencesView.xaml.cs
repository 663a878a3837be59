/*
 * Code-behind that hands the tree control to the view model each time the data context changes.
 * Only a ProjectReferencesTreeViewModel receives it.
 */
using System.Windows;
using UiPath.Studio.ObjectBrowser.ProjectReferences.ViewModels;
using UserControl = System.Windows.Controls.UserControl;

namespace UiPath.Studio.ObjectBrowser.ProjectReferences.Views
{
    /// <summary>
    ///     Interaction logic for ProjectReferencesView.xaml
    /// </summary>
    public partial class ProjectReferencesView : UserControl
    {
        public ProjectReferencesView()
        {
            InitializeComponent();
            // Subscribed in the constructor, so the first DataContext assignment also calls
            // SetInfobar.
            DataContextChanged += OnDataContextChanged;
        }

        private ProjectReferencesTreeViewModel GetViewModel()
        {
            return DataContext as ProjectReferencesTreeViewModel;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Null or other context types are ignored.
            GetViewModel()?.SetInfobar(treeObjects);
        }
    }
}
