/*
 * Lets a Button open a modal dialog through a bound command. On Click it wraps the bound Context
 * and Owner window into a DialogContext and passes that as the parameter of LaunchCommand. The
 * command's handler then has the owner window for the dialog and the yes/no actions to run. The
 * click handler is added on attach and removed on detach.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UiPath.TorvaVio.WPF.Dialog;
using Microsoft.Xaml.Behaviors;

namespace UiPath.TorvaVio.WPF.Behaviors
{
    internal class ModalDialogLauncherBehavior : Behavior<Button>
    {
        public static readonly DependencyProperty OwnerProperty =
            DependencyProperty.Register(
                "Owner",
                typeof(Window),
                typeof(ModalDialogLauncherBehavior),
                new PropertyMetadata(null));

        public static readonly DependencyProperty LaunchCommandProperty =
            DependencyProperty.Register(
                "LaunchCommand",
                typeof(ICommand),
                typeof(ModalDialogLauncherBehavior),
                new PropertyMetadata(null));

        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register(
                "Context",
                typeof(ActionContext),
                typeof(ModalDialogLauncherBehavior),
                new PropertyMetadata(null));

        protected override void OnAttached()
        {
            AssociatedObject.Click += AssociatedObject_Click;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Click -= AssociatedObject_Click;
        }

        private void AssociatedObject_Click(object sender, RoutedEventArgs e)
        {
            // A null Context is replaced by ActionContext.Empty because DialogContext rejects a
            // null action context; Owner may stay null.
            LaunchCommand.Execute(new DialogContext(Context ?? ActionContext.Empty, Owner));
        }

        public Window Owner
        {
            get => (Window)GetValue(OwnerProperty);
            set => SetValue(OwnerProperty, value);
        }

        public ICommand LaunchCommand
        {
            get => (ICommand)GetValue(LaunchCommandProperty);
            set => SetValue(LaunchCommandProperty, value);
        }

        public ActionContext Context
        {
            get => (ActionContext)GetValue(ContextProperty);
            set => SetValue(ContextProperty, value);
        }
    }
}
