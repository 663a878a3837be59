namespace UiPath.MobileAutomation.Contracts.Find
{
    /// <summary>
    /// A request to find a target on the device's screen; handed to the interaction service as it is.
    /// </summary>
    internal interface ITargetFindRequest
    {
    }
}
