namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.Contracts;

public interface IArithmeticTokenizer
{
    /// <summary>
    /// Tokenizes a C# or VB.NET arithmetic expression
    /// </summary>
    /// <param name="expression">The expression to be tokenized.</param>
    /// <returns>The tokenize result</returns>
    ArithmeticConditionTokenizerResult Parse(string expression);

    /// <summary>
    /// Like Parse, but also fails an expression that has no arithmetic operator.
    /// </summary>
    ArithmeticConditionTokenizerResult ParseForPreview(string expression);
}
