/*
 * Components notifications relate to; Robots is the default value zero.
 */
namespace UiPath.Core.Enums
{
    public enum NotificationComponent
    {
        Robots,
        Transactions,
        Schedules,
        Jobs,
        Process
    }
}
