using System.Threading.Tasks;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// Told when a data extraction from an application node starts and when it stops; the wizard manager shows the
/// progress state from it.
/// </summary>
internal interface IProgressCallback
{
    Task NotifyExtractionStarted(IUiNodeX? node);

    Task NotifyExtractionStopped();
}
