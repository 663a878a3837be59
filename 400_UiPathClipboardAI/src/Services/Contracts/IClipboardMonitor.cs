/*
 * A disposable source of clipboard-updated events for its subscribers.
 */
using UiPath.ClipboardAI.Models;

namespace UiPath.ClipboardAI.Services.Contracts;
internal interface IClipboardMonitor : IDisposable
{
    event EventHandler<ClipboardUpdatedEventArgs>? ClipboardUpdated;
}
