/*
 * Four selection states: closed, initializing, live and closing.
 */
namespace UiPath.ClipboardAI.Enums;
internal enum SelectionStatus
{
    Closed,
    Initializing,
    Live,
    Closing,
}
