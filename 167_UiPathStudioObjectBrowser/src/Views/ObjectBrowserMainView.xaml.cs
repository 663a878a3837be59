/*
 * User control that passes each change of its IsVisible state to the ObjectBrowserMainViewModel in
 * its DataContext, and does nothing when DataContext is null or of another type.
 */
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Views;
using UiPath.Studio.ObjectBrowser.ViewModels;

namespace UiPath.Studio.ObjectBrowser.Views
{
    /// <summary>
    /// Interaction logic for ObjectBrowserMainView.xaml
    /// </summary>
    public partial class ObjectBrowserMainView : UserControl
    {
        public ObjectBrowserMainView()
        {
            InitializeComponent();
            this.IsVisibleChanged += OnVisibleChanged;
        }

        private ObjectBrowserMainViewModel GetViewModel()
        {
            return DataContext as ObjectBrowserMainViewModel;
        }

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
           // NewValue carries the new IsVisible value as a boxed bool.
           GetViewModel()?.NotifyUiVisibilityChanged((bool) e.NewValue);
        }
    }
}
