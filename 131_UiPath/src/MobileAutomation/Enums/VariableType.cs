namespace UiPath.MobileAutomation.Enums
{
    /// <summary>
    /// Whether a workflow name in scope is a variable or an argument.
    /// </summary>
    internal enum VariableType
    {
        Variable,
        Argument,
    }
}
