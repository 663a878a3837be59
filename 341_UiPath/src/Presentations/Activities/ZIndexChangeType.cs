/*
 * Two z-index moves, bring to front and send to back, each with a localized name.
 */
namespace UiPath.Presentations.Activities;

public enum ZIndexChangeType
{
    [LocalizedDisplayName(nameof(Resources.ZIndexChange_BringToFront))]
    BringToFront,

    [LocalizedDisplayName(nameof(Resources.ZIndexChange_SendToBack))]
    SendToBack,
}
