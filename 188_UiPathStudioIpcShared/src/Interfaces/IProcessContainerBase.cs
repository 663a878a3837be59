namespace UiPath.Studio.Ipc.Shared.Interfaces
{
    /// <summary>
    /// A process container of ProcessContainerBase that proxies register with.
    /// </summary>
    public interface IProcessContainerBase : IProcessContainer
    {
    }
}
