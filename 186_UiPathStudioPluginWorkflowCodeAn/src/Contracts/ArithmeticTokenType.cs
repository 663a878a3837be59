namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.Contracts;

/// <summary>
/// The explicit numeric values are fixed, so reordering the members does not change them.
/// </summary>
public enum ArithmeticTokenType
{
    Literal = 0,

    Operator = 1,

    Parenthesis = 2,

    Placeholder = 3
}
