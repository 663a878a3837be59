namespace UiPath.MobileAutomation.Contracts
{
    /// <summary>
    /// The workflow variables and arguments in scope, by name, with their default values.
    /// </summary>
    internal interface IVariablesProvider
    {
        bool TryGetDefaultVariableValueAsObject(string variableName, out object value);
    }
}
