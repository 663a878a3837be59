namespace UiPath.MobileAutomation.Contracts
{
    /// <summary>
    /// What a target validation runs in; handed to the interaction service as it is.
    /// </summary>
    internal interface IValidationContext
    {
    }
}
