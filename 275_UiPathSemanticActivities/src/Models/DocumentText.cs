namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// Keeps plain and formatted text side by side.
    /// </summary>
    internal class DocumentText
    {
        public DocumentText(string text, string textWithFormatting)
        {
            Text = text;
            TextWithFormatting = textWithFormatting;
        }

        public string Text { get; }
        public string TextWithFormatting { get; }
    }
}
