namespace UiPath.Shared.Activities.Design.Models.Interfaces
{
    /// <summary>
    /// The check box that a message may show under its text (such as "don't show again"): its text and state.
    /// </summary>
    internal class MessageCheckOptions
    {
        public string Text { get; set; }

        public bool IsChecked { get; set; }

        /// <summary>Whether the check box is shown.</summary>
        public bool Enable { get; set; }

        public string Tooltip { get; set; }

        /// <summary>The check box's state (IsChecked).</summary>
        public bool Value
        {
            get => IsChecked;
            set => IsChecked = value;
        }
    }
}
