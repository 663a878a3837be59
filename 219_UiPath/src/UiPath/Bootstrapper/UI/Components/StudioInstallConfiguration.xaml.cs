using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using WellaVan.UI.ViewModels;

namespace UiPath.Bootstrapper.UI.Components
{
    /// <summary>
    /// Interaction logic for StudioInstallConfiguration.xaml
    /// </summary>
    public partial class StudioInstallConfiguration : UserControl
    {
        public StudioInstallConfiguration()
        {
            InitializeComponent();

            // The placeholder can only be moved once the binding exists, which is not yet true
            // inside the constructor.
            this.Loaded += (s, e) =>
            {
                PlaceNewItemRowAtBeginning();
            };

            this.IsVisibleChanged += (s, e) =>
            {
                // Each time the panel is shown or hidden it returns to the first tab.
                tabControl.SelectedIndex = 0;
            };
        }

        [ImportingConstructor]
        public StudioInstallConfiguration(StudioProductViewModel productVM) : this()
        {
            this.DataContext = productVM;
        }

        /// <summary>
        /// Assumes DataContext is a StudioProductViewModel; with any other DataContext the cast
        /// gives null before the view is fetched.
        /// </summary>
        private void PlaceNewItemRowAtBeginning()
        {
            // Once the data has been bound and loaded,
            // we can get the ICollectionView associated
            // with the binding and set the placeholder
            var view = CollectionViewSource.GetDefaultView((DataContext as StudioProductViewModel).NugetCustomFields)
                as IEditableCollectionView;

            if (view != null)
            {
                // If a new item is pending (the placeholder),
                // move it to the beginning of the list
                view.NewItemPlaceholderPosition = NewItemPlaceholderPosition.AtBeginning;
            }
        }

        /// <summary>
        /// The text box takes focus as soon as it loads, so a new feed row can be typed into at
        /// once.
        /// </summary>
        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            textBox.Focus();
        }

        private void CustomNugetFeeds_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Re-add mouse event to scroll on the parent
            // this is done because at the default state in this grid
            // there are no rows, so there'll be no scroll from within
            MouseWheelEventArgs mouseEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = sender
            };

            // sender - grid with items, so its parent is a scrollviewer
            // we can't just use scrollviewer as the sender because
            // scrollviewer is null at this moment
            ((sender as Control).Parent as UIElement).RaiseEvent(mouseEvent);
            // Marks the original event handled so the grid does not process the wheel a second
            // time.
            e.Handled = true;
        }

        /// <summary>
        /// A row left empty after editing is removed, so blank feeds never stay in the list.
        /// </summary>
        private void CustomNugetFeeds_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            var itemsSource = customNugetFeeds.ItemsSource
                as ObservableCollection<NugetFieldViewModel>;

            var row = e.Row.Item
                as NugetFieldViewModel;

            if (row is NugetFieldViewModel editedRowContext && editedRowContext.IsEmpty)
            {
                itemsSource.Remove(row);
            }
        }
    }
}
