/*
 * Routes a window's close requests through a cancel-confirmation command on its DataContext. Each
 * Closing event runs the DataContext's CancelCommand with a DialogContext whose no action cancels
 * the close. When the DataContext raises OnCancelConfirmed, the behavior stops intercepting and
 * closes the window itself.
 */
using System.ComponentModel;
using System.Windows;
using UiPath.TorvaVio.WPF.Dialog;
using Microsoft.Xaml.Behaviors;

namespace UiPath.TorvaVio.WPF.Behaviors
{
    internal class WindowCancelConfirmationBehavior : Behavior<System.Windows.Window>
    {
        protected override void OnAttached()
        {
            AssociatedObject.Closing += OnWindowClosingRequireConfirmation;
            AssociatedObject.DataContextChanged += OnWindowDataContextChanged;

            SetCancelConfirmedCommand();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Closing -= OnWindowClosingRequireConfirmation;
            AssociatedObject.DataContextChanged -= OnWindowDataContextChanged;
        }

        private void OnWindowDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetCancelConfirmedCommand();
        }

        /// <summary>
        /// Runs on attach and on each DataContext change; removing before adding keeps a single
        /// handler if the same object is set again.
        /// </summary>
        private void SetCancelConfirmedCommand()
        {
            if (AssociatedObject.DataContext is ICancelConfirmation cancelService)
            {
                cancelService.OnCancelConfirmed -= OnCancelConfirmed;
                cancelService.OnCancelConfirmed += OnCancelConfirmed;
            }
        }

        private void OnCancelConfirmed(object sender, System.EventArgs e)
        {
            // The Closing handler is removed first so that this Close does not ask for
            // confirmation again.
            AssociatedObject.Closing -= OnWindowClosingRequireConfirmation;
            AssociatedObject.Close();
        }

        private void OnWindowClosingRequireConfirmation(object sender, CancelEventArgs e)
        {
            // The DataContext must implement ICancelConfirmation here, or the cast throws.
            var cancelService = (ICancelConfirmation)AssociatedObject.DataContext;
            // The no action sets e.Cancel, which takes effect only if CancelCommand runs it before
            // this handler returns.
            var context = new DialogContext(
                actionContext: new ActionContext(yesAction: () => { }, noAction: () => { e.Cancel = true; }),
                owner: AssociatedObject);
            cancelService.CancelCommand.Execute(context);
        }
    }
}
