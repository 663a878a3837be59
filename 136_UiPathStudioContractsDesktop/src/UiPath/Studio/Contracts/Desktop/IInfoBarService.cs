namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// A panel that can show an information bar above its content.
    /// </summary>
    public interface IInfoBarService
    {
        /// <summary>Shows the message in the bar; gives the bar's id.</summary>
        string ShowInfoBar(InfoBarMessage message);
    }

    /// <summary>
    /// What an information bar shows: its text, the actions offered beside it, whether it has a
    /// close button, and whether the text also goes to the log.
    /// </summary>
    public class InfoBarMessage
    {
        public InfoBarMessage(string message, object actions = null, bool closeButton = false, bool log = false)
        {
            Message = message;
            Actions = actions;
            CloseButton = closeButton;
            Log = log;
        }

        public string Message { get; }

        public object Actions { get; }

        public bool CloseButton { get; }

        public bool Log { get; }
    }
}
