/*
 * Closes an Actipro ribbon popup button's popup when the command of one of its menu items raises
 * Executing. The popup button opts in through the attached ShouldCloseOnMenuItemExecute flag,
 * which defaults to false. Initialize finds the menu item's CommandBase command and the
 * PopupButton that is the parent of its enclosing Menu, then subscribes to Executing. Clear
 * unsubscribes and drops both references, so Clear must follow Initialize to release the command's
 * hold on this behavior.
 */
using System.Windows;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Extensions;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using UiPath.Studio.Contracts.MVVM.Commands;

namespace UiPath.Studio.App.Desktop.Behaviors
{
    public class ClosePopupButtonOnMenuItemExecuteBehavior : BehaviorBase<System.Windows.Controls.MenuItem>
    {
        private CommandBase _command;
        private PopupButton _popupButton;

        public static readonly DependencyProperty ShouldCloseOnMenuItemExecuteProperty =
            DependencyProperty.RegisterAttached("ShouldCloseOnMenuItemExecute", typeof(bool), typeof(ClosePopupButtonOnMenuItemExecuteBehavior), new PropertyMetadata(false));

        public static bool GetShouldCloseOnMenuItemExecute(DependencyObject obj) 
        { 
            return (bool)obj.GetValue(ShouldCloseOnMenuItemExecuteProperty); 
        }

        public static void SetShouldCloseOnMenuItemExecute(DependencyObject obj, bool value) 
        { 
            obj.SetValue(ShouldCloseOnMenuItemExecuteProperty, value); 
        }

        protected override void Initialize()
        {
            base.Initialize();

            // All three tests must pass. If the command is not a CommandBase, the menu is not
            // hosted directly by a PopupButton, or the flag is unset, the behavior stays inert
            // with both fields null.
            if (AssociatedObject?.Command is CommandBase command &&
                AssociatedObject.GetParent<Menu>()?.Parent is PopupButton popupButton &&
                popupButton.GetValue(ShouldCloseOnMenuItemExecuteProperty) is true)
            {
                _command = command;
                _popupButton = popupButton;

                _command.Executing += OnCommandExecuting;
            }
        }

        protected override void Clear()
        {
            base.Clear();

            if (_command != null)
            {
                _command.Executing -= OnCommandExecuting;
            }

            _command = null;
            _popupButton = null;
        }

        private void OnCommandExecuting(object sender, CommandCanceledEventArgs e)
        {
            if (_popupButton != null)
            {
                _popupButton.IsPopupOpen = false;
            }
        }
    }
}
