namespace UiPath.Studio.Contracts.Profile
{
    public static class ExpressionTextBoxProfileExtensions
    {
        /// <summary>The flag of the enhanced expression text box (the shell offers it as an experimental feature).</summary>
        public const string EnhancedExpressionTextBoxFlag = "UseEnhancedExpressionTextBox";

        /// <summary>
        /// Whether the designer's expression boxes are the enhanced ones: the profile's flag, which the user's
        /// experimental features setting may turn on.
        /// </summary>
        public static bool AllowsEnhancedExpressionTextBox(this IProfile profile) => profile?.GetFlag(EnhancedExpressionTextBoxFlag) == true;
    }
}
