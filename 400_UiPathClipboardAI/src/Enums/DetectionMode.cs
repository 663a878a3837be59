/*
 * Whether detection runs in the foreground, in the background or blocking.
 */
namespace UiPath.ClipboardAI.Enums;
internal enum DetectionMode
{
    Foreground,
    Background,
    Blocking
}
