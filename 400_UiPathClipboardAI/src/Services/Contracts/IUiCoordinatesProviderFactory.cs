/*
 * Creates an IUiCoordinatesProvider for the given IWindow.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Shared.Recorder.Design.Windows.Contracts;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IUiCoordinatesProviderFactory
    {
        IUiCoordinatesProvider Create(IWindow window);
    }
}
