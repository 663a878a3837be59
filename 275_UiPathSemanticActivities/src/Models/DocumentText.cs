namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// Keeps plain and formatted text side by side.
    /// </summary>
    internal class DocumentText
    {
        /// <summary>
        /// A text without formatting: its formatted form is the text itself.
        /// </summary>
        public DocumentText(string text)
            : this(text, text)
        {
        }

        public DocumentText(string text, string textWithFormatting)
        {
            Text = text;
            TextWithFormatting = textWithFormatting;
        }

        public string Text { get; }
        public string TextWithFormatting { get; }
    }
}
