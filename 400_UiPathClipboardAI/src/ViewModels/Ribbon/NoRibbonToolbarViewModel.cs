/*
 * A toolbar window view model that keeps the window it was given but does nothing on Show or
 * Close, so callers can use it where no ribbon toolbar is to be shown.
 */
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.ClipboardAI.ViewModels.Ribbon.Contracts;
using UiPath.Shared.Recorder.Design.Windows.Contracts;

namespace UiPath.ClipboardAI.ViewModels.Ribbon
{
    internal class NoRibbonToolbarViewModel : IToolbarWindowViewModel
    {
        public NoRibbonToolbarViewModel(IWindow window)
        {
            this.Window = window;
        }
        public IWindow Window { get; set; }

        public bool IsClosed { get; set; }

        public void Show()
        {
            //Do nothing
        }

        public void Close()
        {
            //Do nothing
        }
    }
}
