/*
 * Lists auto-update channels, with None as the zero default.
 */
namespace UiPath.Semantic.Activities.Enums;

internal enum AutoUpdateChannel
{
    None,
    Alpha,
    Beta,
    Stable,
    Release
}
