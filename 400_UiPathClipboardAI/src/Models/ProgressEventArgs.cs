/*
 * Event data that says only whether an operation is in progress.
 */
namespace UiPath.ClipboardAI.Models;

internal class ProgressEventArgs : EventArgs
{
    public ProgressEventArgs(bool isInProgress)
    {
        IsInProgress = isInProgress;
    }

    public bool IsInProgress { get; }
}
