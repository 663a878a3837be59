/*
 * Turns keys and helper-control buttons into selection actions: Escape cancels, Enter stops, and
 * F2 or the pause button calls Hide with a three-second duration. Keys are ignored when another
 * handler has already marked them handled or while selection is not interactive. Mouse clicks and
 * non-interactive key presses are accepted but do nothing.
 */
using System;
using System.Windows.Input;
using UiPath.Shared.Activities.Design.ViewModels;
using UiPath.Shared.Recorder.Contracts;
using UiPath.Shared.Recorder.Design.Contracts;
using UiPath.Shared.Recorder.Design.Controls.Contracts;
using UiPath.Shared.Recorder.Design.ViewModels.Contracts;
using UiPath.Shared.Recorder.Main.Contracts;

namespace UiPath.Shared.Recorder.Design.ViewModels
{
    internal class DefaultHelperControlViewModel : BaseViewModel, IDefaultHelperControlViewModel
    {
        /// <summary>
        /// Shared by the F2 shortcut and Pause so both paths hide for the same span.
        /// </summary>
        private static readonly TimeSpan DefaultPauseDuration = TimeSpan.FromSeconds(3);

        private readonly ISelectionInteraction _selectionInteraction;
        private readonly ISelectionActions _selectionActions;

        public DefaultHelperControlViewModel(ISelectionInteraction selectionInteraction, ISelectionActions selectionActions)
        {
            _selectionInteraction = selectionInteraction ?? throw new ArgumentNullException(nameof(selectionInteraction));
            _selectionActions = selectionActions ?? throw new ArgumentNullException(nameof(selectionActions));
        }

        public bool AllowEmptySelection { get; set; }

        public ISelectionOptions SelectionOptions { get; set; }

        /// <summary>
        /// DefaultHelperControl assigns itself here when it is constructed with this view model.
        /// </summary>
        public ISelectionControl Control { get; set; }

        public Key PauseShortcutKey => Key.F2;

        public void KeyPress(KeyboardInputEventArgs args)
        {
            // A key already handled elsewhere is skipped, so one press does not trigger a second
            // action.
            if (args.Handled || !_selectionInteraction.IsInteractive)
                return;

            // Each branch returns, so at most one action runs per key press.
            if (args.Key == Key.Escape)
            {
                _selectionActions.Cancel();
                return;
            }

            if (args.Key == Key.Enter)
            {
                _selectionActions.Stop();
                return;
            }

            // Compared through the property, so changing PauseShortcutKey changes the shortcut
            // everywhere it is read.
            if (args.Key == PauseShortcutKey)
            {
                _selectionActions.Hide(DefaultPauseDuration);
            }
        }

        public void KeyPressNonInteractive(KeyboardInputEventArgs args)
        {
        }

        public void MouseClick(MouseInputEventArgs args)
        {
        }

        public void Pause()
        {
            _selectionActions.Hide(DefaultPauseDuration);
        }

        public void Cancel()
        {
            _selectionActions.Cancel();
        }

        public void Stop()
        {
            _selectionActions.Stop();
        }
    }
}
