/*
 * Lists the two mobile platforms, Android and iOS.
 */
namespace UiPath.MobileAutomation.Activities.Enums
{
    public enum PlatformNameEnum
    {
        Android,
        iOS
    }
}
