namespace UiPath.MobileAutomation.Contracts.Target
{
    /// <summary>
    /// A target that descriptor elements wrap for matching.
    /// </summary>
    internal interface IBaseTarget
    {
    }
}
