using UiPath.Studio.Contracts.Desktop.Accessibility;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// A message in the bar above the documents: its text, an action that it offers, whether it
    /// is also written to the output log, and how a screen reader announces it.
    /// </summary>
    public class InfoBarMessage
    {
        public InfoBarMessage(string message, ActionControlDescription command = null, bool log = false)
        {
            Message = message;
            Command = command;
            Log = log;
        }

        public string Message { get; }

        public ActionControlDescription Command { get; }

        public bool Log { get; }

        public ScreenReaderNotificationPriority ScreenReaderPriority { get; set; } = ScreenReaderNotificationPriority.Normal;
    }

    /// <summary>Shows info bar messages; each shown message has an id that closes it.</summary>
    public interface IInfoBarService
    {
        int? ShowInfoBar(InfoBarMessage message);

        /// <summary>Closes the message with the id; without one, the message shown last.</summary>
        void CloseInfoBar(int? messageId = null);
    }

    /// <summary>The info bar of the business profile, which also raises a notification.</summary>
    public interface IInfoBarServiceWithNotifications : IInfoBarService
    {
    }
}
