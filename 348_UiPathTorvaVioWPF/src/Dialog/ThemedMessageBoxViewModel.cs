/*
 * Holds the title, message and button mode for a ThemedMessageBox; IsInformative is the inverse of
 * HasChoice, so the view can bind to either flag.
 */
namespace UiPath.TorvaVio.WPF.Dialog
{
    internal class ThemedMessageBoxViewModel
    {
        public string Title { get; }

        public string Message { get; }

        public bool HasChoice { get; }

        public bool IsInformative
        {
            get
            {
                return !HasChoice;
            }
        }

        /// <summary>
        /// Leaves Title and Message null and HasChoice false, so IsInformative is true.
        /// </summary>
        internal ThemedMessageBoxViewModel()
        {
        }

        public ThemedMessageBoxViewModel(string title, string message, bool hasChoice)
        {
            Title = title;
            Message = message;
            HasChoice = hasChoice;
        }
    }
}
