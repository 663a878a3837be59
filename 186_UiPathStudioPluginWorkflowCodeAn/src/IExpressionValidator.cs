using System.Collections.Generic;

using UiPath.Studio.Activities.Api;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis;

/// <summary>
/// Allows for validation of expressions before their compilation to check compatibility between expression types.
/// </summary>
public interface IExpressionValidator
{
    /// <summary>
    /// Validates whether or not a given expression will return a numeric value.
    /// </summary>
    /// <param name="expression">Expression to validate</param>
    /// <param name="editingContext">The editing context for the activity model</param>
    /// <param name="errors">When this method returns, contains a set of error messages in case the validation failed; otherwise, <see langword="null"/>. This parameter is passed uninitialized.</param>
    /// <param name="ignoreType">Whether or not to pass <see langword="null"/> as a variable type for the expression validation.</param>
    /// <returns>Whether or not the expression is numeric.</returns>
    bool ValidateNumericExpression(string expression, object editingContext, out IEnumerable<string> errors, bool ignoreType);
}
