/*
 * An auto-complete box whose suggestion popup closes when its host window moves or when Escape is
 * released. It also exposes a command that clears the text and refocuses the inner combo box. It
 * subscribes to the window's LocationChanged on Loaded and unsubscribes on Unloaded. A companion
 * filter lists every item for blank text and otherwise matches with the base string filter.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Editors;
using ActiproSoftware.Windows.Data.Filtering;
using UiPath.Studio.App.Desktop.MVVM.Commands;

namespace UiPath.Studio.Shell.Onboarding.Views
{
    /// <summary>
    /// Interaction logic for ConnectionsAutoCompleteBox.xaml
    /// </summary>
    public partial class ConnectionsAutoCompleteBox : AutoCompleteBox
    {
        public ICommand ClearTextCommand { get; }
        public ConnectionsAutoCompleteBox()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;

            ClearTextCommand = new Command(ClearTextCommandExecute);

            InitializeComponent();
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // A WPF popup is a separate window that does not follow its owner, so it is closed
            // whenever the host window moves.
            System.Windows.Window.GetWindow(this)?.IfNotNull(x => x.LocationChanged += OnLocationChanged);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing stops the window from holding a reference to this control after it
            // leaves the tree.
            System.Windows.Window.GetWindow(this)?.IfNotNull(x => x.LocationChanged -= OnLocationChanged);
        }

        private void OnLocationChanged(object sender, EventArgs e)
        {
            IsPopupOpen = false;
        }

        private void ClearTextCommandExecute()
        {
            Text = string.Empty;
            ConnectionsComboboxCtrl.Focus();
        }

        private void ConnectionsComboboxCtrl_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                IsPopupOpen = false;
                // Marking the key handled stops ancestors from also reacting to this Escape.
                e.Handled = true;
            }
        }
    }

    public class ConnectionsAutoCompleteBoxStringFilter : StringFilterBase
    {
        public override DataFilterResult Filter(object item, object context)
        {
            // A non-string or blank context includes every item, so an empty box lists all
            // connections.
            if (!(context is string filterText) || string.IsNullOrWhiteSpace(filterText))
                return DataFilterResult.Included;

            return FilterByString(item as string, filterText) 
                ? DataFilterResult.Included 
                : DataFilterResult.Excluded;
        }
    }
}
