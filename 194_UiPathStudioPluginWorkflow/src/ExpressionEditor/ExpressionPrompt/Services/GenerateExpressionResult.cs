/*
 * Carries either a generated expression or an error message, and can be created only through
 * Success or Error because the constructor is private.
 */
namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionPrompt.Services;

public class GenerateExpressionResult
{
    private GenerateExpressionResult()
    {
    }

    public string? Expression { get; private set; }

    public string? ErrorMessage { get; private set; }

    /// <summary>
    /// Error(null) or Error("") gives a result whose HasErrors is false even though Expression is
    /// null.
    /// </summary>
    public bool HasErrors => !string.IsNullOrEmpty(ErrorMessage);

    public static GenerateExpressionResult Success(string? expression)
    {
        return new GenerateExpressionResult { Expression = expression };
    }

    public static GenerateExpressionResult Error(string? errorMessage)
    {
        return new GenerateExpressionResult { ErrorMessage = errorMessage };
    }
}
