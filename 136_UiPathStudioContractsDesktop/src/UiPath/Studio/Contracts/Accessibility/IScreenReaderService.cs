namespace UiPath.Studio.Contracts.Desktop.Accessibility
{
    /// <summary>How soon a screen reader reads a notification out.</summary>
    public enum ScreenReaderNotificationPriority
    {
        /// <summary>Not announced unless the reader is idle.</summary>
        Passive,
        Low,
        Normal,
        High,
    }

    /// <summary>
    /// Sends notifications to screen readers; a notification with the id of an earlier one
    /// replaces it.
    /// </summary>
    public interface IScreenReaderService
    {
        void SendNotification(string message, ScreenReaderNotificationPriority priority = ScreenReaderNotificationPriority.Normal, string notificationId = null);
    }
}
