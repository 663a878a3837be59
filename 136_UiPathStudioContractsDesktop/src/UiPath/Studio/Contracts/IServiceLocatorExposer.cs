namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// A service host that lets code in its domain reach the locator its services are registered in.
    /// </summary>
    public interface IServiceLocatorExposer
    {
        IServiceLocator ServiceLocator { get; }
    }
}
