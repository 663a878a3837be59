/*
 * Holds the same two moves as ZIndexChangeType and uses the same localized display-name resource
 * keys.
 */
namespace UiPath.Presentations.Activities;

public enum ZOrderChangeType
{
    [LocalizedDisplayName(nameof(Resources.ZIndexChange_BringToFront))]
    BringToFront,

    [LocalizedDisplayName(nameof(Resources.ZIndexChange_SendToBack))]
    SendToBack,
}
