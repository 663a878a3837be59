/*
 * The style of an application overlay: default or warning.
 */
namespace UiPath.ClipboardAI.Enums;

internal enum ApplicationOverlayType
{
    Default,
    Warning
}
