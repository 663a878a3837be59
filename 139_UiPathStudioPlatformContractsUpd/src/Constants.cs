/*
 * Holds a shared seven-day interval as a static read-only field.
 */
namespace UiPath.Studio.Platform.Contracts.Updater
{
    public static class Constants
    {
        public static readonly int CheckIntervalDays = 7;
    }
}
