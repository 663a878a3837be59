/*
 * Queue item actions numbered from 1, so zero matches no member.
 */
namespace UiPath.Core.Enums
{
    public enum QueueItemAction
    {
        Create = 1,
        Edit,
        Delete,
        Status,
        Retry
    }
}
