using System;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.Models;

/// <summary>
/// The variables of the scope that an expression is edited in, as the expression editor's create
/// variable command uses them.
/// </summary>
public interface IVariablesSession
{
    /// <summary>
    /// Shows the popup that creates a variable, with the name given; <paramref name="closed"/> runs
    /// when the popup closes, whether a variable was created or not.
    /// </summary>
    void ShowCreateVariable(string suggestedName, Action closed);
}
