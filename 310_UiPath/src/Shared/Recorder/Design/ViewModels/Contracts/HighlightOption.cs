using System.Windows.Input;

namespace UiPath.Shared.Recorder.Design.ViewModels.Contracts
{
    /// <summary>
    /// Object representing an option for the control selection highlight button.
    /// </summary>
    internal class HighlightOption
    {
        /// <summary>
        /// Gets or sets the command that will be executed when the button is pressed.
        /// </summary>
        public ICommand Command { get; set; }

        /// <summary>
        /// Gets or sets the icon unicode character.
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// Gets or sets the tooltip for the button.
        /// </summary>
        public string Tooltip { get; set; }
    }
}
