namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// Expands expression aliases and wraps values as interpolated strings.
    /// </summary>
    public interface IDesignTimeExpressionExpanderService
    {
        /// <summary>
        /// Expands an expression's find/replace aliases e.g. Config("value") -> Assets("value")
        /// </summary>
        /// <param name="originalExpression">The expression to be expanded</param>
        /// <returns>The original expression if the expression fails to expand, otherwise it returns the expanded expression</returns>
        string ExpandString(string originalExpression);

        /// <summary>
        /// Wraps an expression in a $"" construct
        /// </summary>
        /// <param name="originalValue">The value to be wrapped</param>
        /// <returns>The wrapped expression</returns>
        string GenerateDynamicString(string originalValue);
    }
}
