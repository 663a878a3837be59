using System;
using System.Drawing;
using UiPath.Shared.Recorder.Design.Controls.Contracts;
using UiPath.Shared.Recorder.Design.Windows.Contracts;

namespace UiPath.Shared.Recorder.Design.ViewModels.Contracts
{
    /// <summary>
    /// The window that shows a selection control for adding elements and choosing actions.
    /// </summary>
    internal interface IElementActionWindowViewModel
    {
        event EventHandler<WindowSizeChangedEventArgs> SizeChanged;

        IWindow Window { get; set; }

        ISelectionControl Content { get; set; }

        bool IsVisible { get; }

        void OnSizeChanged(SizeF size);
    }
}
