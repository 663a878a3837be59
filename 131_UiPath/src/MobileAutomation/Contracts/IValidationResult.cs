namespace UiPath.MobileAutomation.Contracts
{
    /// <summary>
    /// The interaction service's answer to a target validation.
    /// </summary>
    internal interface IValidationResult
    {
    }
}
