namespace UiPath.Presentations.Activities.Design
{
    /// <summary>
    /// Contains Visual Basic constants that are often used in expressions
    /// </summary>
    internal static class VbConstants
    {
        /// <summary>
        /// VB constant names to put in generated expressions in place of raw control characters.
        /// </summary>
        public const string NewLineEscaped = "vbLf";
        public const string CarriageReturnEscaped = "vbCr";
    }
}
