using System;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis;

/// <summary>
/// Converts between expression text and condition collections for the condition builder.
/// </summary>
public interface IConditionTokenizer
{
    /// <summary>
    /// Converts a C# or VB expression into ConditionCollections
    /// </summary>
    /// <param name="expression">The C# or VB expression to be converted</param>
    /// <returns>The condition collections of this expression</returns>
    ConditionCollection Parse(string expression);

    /// <summary>
    /// Converts a number of conditions into a C# or VB expression
    /// </summary>
    /// <param name="left">Left expression of the condition</param>
    /// <param name="right">Right expression of the condition</param>
    /// <param name="conditionOperator">Condition between the left and the right</param>
    /// <returns>the C# or VB that is equivalent to the provided conditions</returns>
    string GetExpression(string left, string right, Operator conditionOperator);

    /// <summary>
    /// Convert a the logical operator of a condition collection into a C# or VB expression
    /// </summary>
    /// <param name="logicalOperator">Selected logical operator</param>
    /// <returns>The C# or VB code expression of the provided conditions</returns>
    string GetExpression(LogicalOperator? logicalOperator);
}
