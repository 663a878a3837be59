/*
 * Detection type window extending IWindow with a WPF PreviewKeyDown event and an async close that
 * takes a confirmation flag.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.Shared.Recorder.Design.Windows.Contracts;

namespace UiPath.ClipboardAI.Windows.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IDetectionTypeWindow : IWindow
    {
        event System.Windows.Input.KeyEventHandler PreviewKeyDown;
        Task CloseAsync(bool isConfirmed);
    }
}
