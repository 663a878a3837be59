/*
 * Notification kinds numbered by declaration order, so None is 5, not 0.
 */
namespace UiPath.Core.Enums
{
    public enum NotificationType
    {
        ProcessPackageUpdated, ProcessAdded, ProcessDeleted, StartProcess, StopProcess, None, RetrieveCommands, RetrieveConfiguration
    }
}
