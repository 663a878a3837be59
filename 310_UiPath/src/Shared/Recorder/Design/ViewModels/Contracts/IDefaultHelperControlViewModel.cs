using System.Windows.Input;
using UiPath.Shared.Recorder.Contracts;
using UiPath.Shared.Recorder.Design.Controls.Contracts;
using UiPath.Shared.Recorder.Main.Contracts;

namespace UiPath.Shared.Recorder.Design.ViewModels.Contracts
{
    /// <summary>
    /// The default helper panel of a selection: confirm, cancel and pause, by button or key.
    /// </summary>
    internal interface IDefaultHelperControlViewModel : IHelperControlViewModel
    {
        bool AllowEmptySelection { get; set; }

        ISelectionOptions SelectionOptions { get; set; }

        ISelectionControl Control { get; set; }

        Key PauseShortcutKey { get; }

        void KeyPress(KeyboardInputEventArgs args);

        void KeyPressNonInteractive(KeyboardInputEventArgs args);

        void MouseClick(MouseInputEventArgs args);

        void Pause();

        void Cancel();

        void Stop();
    }
}
