namespace UiPath.TorvaVio.Data.Utils
{
    /// <summary>
    /// The characters that stand for a check box in the text of a document: a checked and an
    /// unchecked box (the same ones the position-based templates match boolean fields with).
    /// </summary>
    internal static class TemplateConstants
    {
        public const char CheckboxChecked = '☒';
        public const char CheckboxUnchecked = '☐';
    }
}
