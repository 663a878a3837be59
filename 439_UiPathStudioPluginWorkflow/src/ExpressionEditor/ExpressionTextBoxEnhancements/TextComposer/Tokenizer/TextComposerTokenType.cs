namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer.Tokenizer
{
    /// <summary>
    /// What a piece of composer text is: text shown as it is (plain or simple), a string literal,
    /// or the source of an expression.
    /// </summary>
    public enum TextComposerTokenType
    {
        Plaintext,
        SimpleText,
        String,
        Expression
    }
}
