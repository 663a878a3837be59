/*
 * Robot states; Available is 0, so an unset RobotState reads as Available.
 */
namespace UiPath.Core.Enums
{
    public enum RobotState
    {
        Available, Busy, Disconnected, Unknown
    }
}
