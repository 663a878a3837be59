using UiPath.Studio.Contracts.Desktop.Accessibility;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// A message in the bar above the documents: its text, the actions offered beside it (shown
    /// when asked), whether it has a close button, whether it is also written to the output log,
    /// and how a screen reader announces it.
    /// </summary>
    public class InfoBarMessage
    {
        public InfoBarMessage(string message, object actions = null, bool showActionControl = false, bool closeButton = false, bool log = false, bool autoClose = false)
        {
            AutoClose = autoClose;
            Message = message;
            Actions = actions;
            ShowActionControl = showActionControl;
            CloseButton = closeButton;
            Log = log;
        }

        /// <param name="iconKey">The key of the icon shown beside the message (such as "WarningIcon").</param>
        public InfoBarMessage(string message, object actions, bool showActionControl, string iconKey)
            : this(message, actions, showActionControl)
        {
            IconKey = iconKey;
        }

        /// <summary>A message of the severity with a close button (its tool tip given; null for the default one).</summary>
        public InfoBarMessage(string message, object actions, bool showActionControl, string closeButtonToolTip, SeverityLevel severityLevel)
            : this(message, actions, showActionControl, closeButton: true)
        {
            CloseButtonToolTip = closeButtonToolTip;
            SeverityLevel = severityLevel;
        }

        /// <summary>A message with an icon whose actions are not shown beside it.</summary>
        public InfoBarMessage(string message, object actions, string iconKey)
            : this(message, actions, false, iconKey)
        {
        }

        public string Message { get; }

        /// <summary>The key of the icon shown beside the message; null for none.</summary>
        public string IconKey { get; }

        /// <summary>One action (an <see cref="ActionControlDescription"/>) or several.</summary>
        public object Actions { get; }

        public bool ShowActionControl { get; }

        public bool CloseButton { get; }

        public bool Log { get; }

        /// <summary>The close button's tool tip; null for the default one.</summary>
        public string CloseButtonToolTip { get; }

        public SeverityLevel SeverityLevel { get; } = SeverityLevel.Info;

        /// <summary>Run when the user closes the message; null for none.</summary>
        public System.Windows.Input.ICommand CloseCommand { get; set; }

        /// <summary>The message closes by itself after a while.</summary>
        public bool AutoClose { get; }

        public ScreenReaderNotificationPriority ScreenReaderPriority { get; set; } = ScreenReaderNotificationPriority.Normal;
    }

    /// <summary>How serious an info bar message is.</summary>
    public enum SeverityLevel
    {
        Info,
        Warning,
        Error
    }

    /// <summary>Shows info bar messages; each shown message has an id that closes it.</summary>
    public interface IInfoBarService
    {
        int? ShowInfoBar(InfoBarMessage message);

        /// <summary>Closes the message with the id; without one, the message shown last.</summary>
        void CloseInfoBar(int? messageId = null);

        /// <summary>The id of the message shown now; null when none is.</summary>
        int? CurrentInfoBarMessageId { get; }
    }

    /// <summary>The info bar of the business profile, which also raises a notification.</summary>
    public interface IInfoBarServiceWithNotifications : IInfoBarService
    {
    }
}
