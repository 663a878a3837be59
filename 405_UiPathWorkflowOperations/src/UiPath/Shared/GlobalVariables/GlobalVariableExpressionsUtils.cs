namespace UiPath.Shared.GlobalVariables;

public static class GlobalVariableExpressionsUtils
{
    /// <summary>
    /// The expression that names a project's global variable: a member of the generated GlobalVariables
    /// class, whose namespace workflows import.
    /// </summary>
    public static string CreateGlobalVariableExpression(string variableName) => $"GlobalVariables.{variableName}";
}
