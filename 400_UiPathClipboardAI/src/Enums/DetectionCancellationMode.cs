/*
 * Two detection cancellation modes: none and restore.
 */
namespace UiPath.ClipboardAI.Enums;
internal enum DetectionCancellationMode
{
    None,
    Restore,
}
