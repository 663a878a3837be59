namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer.Tokenizer
{
    /// <summary>
    /// One piece of composer text: plain text or the source of an expression. Offsets stay -1
    /// unless the offset constructor is used.
    /// </summary>
    public class TextComposerToken
    {
        /// <summary>
        /// Creates a token without source offset. These tokens must not be modified.
        /// </summary>
        /// <param name="type">Token type</param>
        /// <param name="rawString">Raw string with unconverted escape characters and no surrounding quotes</param>
        public TextComposerToken(TextComposerTokenType type, string rawString)
        {
            Type = type;
            RawString = rawString;
        }

        /// <summary>
        /// Creates a token with a source offset. These tokens must mean the differences within the expression are the same as the differences in the original string between offset start and offset end.
        /// </summary>
        /// <param name="type">Token type</param>
        /// <param name="startOffset">Token start offset in the original string</param>
        /// <param name="endOffset">Token end position (exclusive) in the original string</param>
        /// <param name="rawString">Raw string with unconverted escape characters and no surrounding quotes</param>
        public TextComposerToken(TextComposerTokenType type, string rawString, int startOffset, int endOffset) : this(type, rawString)
        {
            // Offsets index the original string, so the raw string length must match the offset
            // span for editing positions to map back.
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        /// <summary>
        /// Token type
        /// </summary>
        public TextComposerTokenType Type { get; }

        /// <summary>
        /// Raw string with unconverted escape characters and no surrounding quotes
        /// </summary>
        public string RawString { get; }

        /// <summary>
        /// Token start offset in the original string. -1 if not defined.
        /// </summary>
        public int StartOffset { get; } = -1;
        /// <summary>
        /// Token end position (exclusive) in the original string. -1 if not defined.
        /// </summary>
        public int EndOffset { get; } = -1;
    }
}
