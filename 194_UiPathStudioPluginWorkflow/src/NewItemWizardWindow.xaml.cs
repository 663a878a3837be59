/*
 * Window that hosts the new-item wizard control. Its keyboard and finish handling live in a
 * behavior class attached in the constructor. The behavior reads the view model from the window's
 * DataContext. It runs Finish when Enter is pressed on a valid model, or when the wizard page
 * raises Finish, and closes the window only when Finish returns true. Escape closes the window
 * without finishing.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Plugin.Workflow.NewItemWizard;

namespace UiPath.Studio.Plugin.Workflow
{
    public partial class NewItemWizardWindow : BaseWindow
    {
        public NewItemWizardWindow(NewItemWizardViewModel model)
        {
            // The DataContext is set before InitializeComponent so bindings resolve against the
            // model when the XAML is first built.
            DataContext = model;

            InitializeComponent();

            // The named wizard control exists only after InitializeComponent, so the behavior is
            // attached last.
            new NewItemWizardWindowBehavior(this, wizard).Attach();
        }
    }

    /// <summary>
    /// Keeps the window's input handling outside the window class. It needs a window whose
    /// DataContext is a NewItemWizardViewModel.
    /// </summary>
    public class NewItemWizardWindowBehavior
    {
        public NewItemWizardWindowBehavior(Window window, NewItemWizardControl control)
        {
            _window = window;
            _control = control;
        }

        public void Attach()
        {
            _window.KeyDown += NewItemWizardWindow_KeyDown;
            _control.WizardPage.Finish += WizardPage_Finish;
            _control.NameTextBox.Loaded += (sender, e) =>
            {
                // Focusing at Background priority runs after the loading and layout work already
                // queued, so the selection is not lost to a later focus change.
                _control.Dispatcher.BeginInvoke(() =>
                {
                    _control.NameTextBox.Focus();
                    _control.NameTextBox.SelectAll();
                }, System.Windows.Threading.DispatcherPriority.Background);
            };
        }

        /// <summary>
        /// Resolved on every use. If the DataContext is not this view model, Enter and Finish both
        /// do nothing.
        /// </summary>
        private NewItemWizardViewModel Model => _window.DataContext as NewItemWizardViewModel;
        private void NewItemWizardWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && (Model?.IsValid ?? false))
            {
                e.Handled = true; // otherwise ciuld be forwarded to child window, ActivityWindow, which opens another NewItemWizardWindow
                WizardPage_Finish(sender, e);
            }
            else if (e.Key == Key.Escape)
            {
                e.Handled = true; // otherwise ciuld be forwarded to child window, ActivityWindow, which closes the newly opened NewItemWizardWindow
                _window.Close();
            }
        }

        private void WizardPage_Finish(object sender, RoutedEventArgs e)
        {
            // When Finish returns false, for example because the folder could not be created, the
            // window stays open so the user can correct the input.
            if (Model?.Finish() ?? false)
            {
                _window.Close();
            }
        }

        private readonly Window _window;
        private readonly NewItemWizardControl _control;
    }
}
