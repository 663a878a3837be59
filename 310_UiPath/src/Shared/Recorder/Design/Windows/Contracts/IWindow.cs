using System;

namespace UiPath.Shared.Recorder.Design.Windows.Contracts
{
    /// <summary>
    /// A selection's helper window as the recorder moves, shows and closes it.
    /// </summary>
    internal interface IWindow
    {
        event EventHandler SourceInitialized;
        event EventHandler LocationChanged;
        event EventHandler Closed;

        bool Topmost { get; set; }
        double Left { get; set; }
        double Top { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        double ActualWidth { get; }
        double ActualHeight { get; }
        bool IsVisible { get; }

        IntPtr EnsureHandle();
        void Show();
        void Hide();
        bool Activate();
        void Close();
    }
}
