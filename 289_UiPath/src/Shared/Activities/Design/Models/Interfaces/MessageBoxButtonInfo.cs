namespace UiPath.Shared.Activities.Design.Models.Interfaces
{
    /// <summary>
    /// A button of a message: its kind and, for a custom button, its label.
    /// </summary>
    internal class MessageBoxButtonInfo
    {
        public MessageBoxButtonType Type { get; set; }

        public string Label { get; set; }
    }
}
