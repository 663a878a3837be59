namespace UiPath.MobileAutomation.Contracts
{
    /// <summary>
    /// A UI node of the application on the mobile device.
    /// </summary>
    public interface IUiNodeMobile
    {
    }
}
