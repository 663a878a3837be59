/*
 * Base window view model exposing the IWindow, whether it is closed, and Show and Close.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Shared.Recorder.Design.Windows.Contracts;

namespace UiPath.ClipboardAI.ViewModels.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IWindowViewModel
    {
        IWindow Window { get; }

        bool IsClosed { get; }

        void Show();

        void Close();
    }
}
