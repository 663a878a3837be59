namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.Contracts;

/// <summary>
/// The explicit numeric values are fixed, so reordering the members does not change them.
/// </summary>
public enum ArithmeticTokenType
{
    Literal = 0,

    Operator = 1,

    Parenthesis = 2,

    Placeholder = 3,

    /// <summary>A variable (a placeholder) of the expression, under the name that its previews read.</summary>
    ExpressionVariable = Placeholder,

    /// <summary>The start of an embedded expression (a placeholder) in the composer's text.</summary>
    OpenExpressionMarker = Placeholder
}
