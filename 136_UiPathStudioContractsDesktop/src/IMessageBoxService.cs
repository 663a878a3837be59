using UiPath.Studio.Contracts.Desktop.MVVM;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// The studio's message boxes.
    /// </summary>
    public interface IMessageBoxService
    {
        /// <summary>Shows the message as an error with an OK button.</summary>
        void ShowError(string message);

        /// <summary>Asks the question with Yes and No buttons: true for Yes, false for No, null when closed.</summary>
        bool? ShowQuestion(string message);

        /// <summary>An error message box to set up before it is shown.</summary>
        IMessageBoxBuilder Error(string message);

        /// <summary>A message box with the text and caption, to be shaped and shown by the caller.</summary>
        IMessageBoxBuilder GetBuilder(string message, string caption);
    }
}
