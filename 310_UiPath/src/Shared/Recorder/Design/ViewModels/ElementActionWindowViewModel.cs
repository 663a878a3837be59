/*
 * Backs the element action window: holds the window and the selection control shown in it, and
 * re-raises the window's size changes as SizeChanged. IsVisible reads through Window, so Window
 * must be assigned first, which ElementActionWindow does in its constructor.
 */
using System;
using System.Drawing;
using UiPath.Shared.Activities.Design;
using UiPath.Shared.Activities.Design.ViewModels;
using UiPath.Shared.Recorder.Design.Controls.Contracts;
using UiPath.Shared.Recorder.Design.ViewModels.Contracts;
using UiPath.Shared.Recorder.Design.Windows.Contracts;

namespace UiPath.Shared.Recorder.Design.ViewModels
{
    /// <inheritdoc cref="BaseViewModel" />
    internal class ElementActionWindowViewModel : BaseViewModel, IElementActionWindowViewModel
    {
        private ISelectionControl _content;

        /// <inheritdoc />
        public event EventHandler<Windows.Contracts.WindowSizeChangedEventArgs> SizeChanged;

        /// <inheritdoc />
        public IWindow Window { get; set; }

        /// <inheritdoc />
        public ISelectionControl Content
        {
            get => _content;
            set => this.SetIfChanged(ref _content, value);
        }

        /// <inheritdoc />
        public bool IsVisible => Window.IsVisible;

        /// <inheritdoc />
        public void OnSizeChanged(SizeF size)
        {
            // The size arrives from ElementActionWindow's handler, converted from WPF doubles to
            // floats; nothing is raised when there are no subscribers.
            this.SizeChanged?.Invoke(this, new Windows.Contracts.WindowSizeChangedEventArgs(size));
        }
    }
}
