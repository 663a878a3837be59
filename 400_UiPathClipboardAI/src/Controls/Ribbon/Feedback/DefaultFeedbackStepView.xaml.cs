/*
 * Pauses and resumes the view model's countdown according to whether the user is interacting with
 * this control. On load, and on every hover or keyboard-focus change, the same check runs: the
 * suspend command while the pointer is over the control or focus is inside it, otherwise the start
 * command. Commands are skipped until the DataContext is a DefaultFeedbackStepViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Feedback;

namespace UiPath.ClipboardAI.Controls.Ribbon.Feedback
{
    internal partial class DefaultFeedbackStepView : UserControl
    {
        private DefaultFeedbackStepViewModel _viewModel;

        public DefaultFeedbackStepView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            Loaded += OnLoaded;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _viewModel = DataContext as DefaultFeedbackStepViewModel;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            TogglePauseOnInteraction();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            TogglePauseOnInteraction();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            TogglePauseOnInteraction();
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            TogglePauseOnInteraction();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            TogglePauseOnInteraction();
        }

        private void TogglePauseOnInteraction()
        {
            // Both states are read fresh rather than from the event, so moving the mouse away
            // while focus stays inside keeps the countdown suspended.
            if (IsMouseOver || IsKeyboardFocusWithin)
            {
                _viewModel?.SuspendCountdownCommand.Execute(null);
                return;
            }

            _viewModel?.StartCountdownCommand.Execute(null);
        }
    }
}
