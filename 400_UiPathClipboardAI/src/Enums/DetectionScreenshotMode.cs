/*
 * Four screenshot choices for detection: none, refresh, from screenshot, keep.
 */
namespace UiPath.ClipboardAI.Enums;
internal enum DetectionScreenshotMode
{
    None,
    Refresh,
    FromScreenshot,
    Keep
}
