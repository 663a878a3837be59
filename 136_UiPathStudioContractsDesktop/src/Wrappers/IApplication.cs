namespace UiPath.Studio.Contracts.Desktop.Wrappers
{
    /// <summary>The running desktop application: its resources, and its end.</summary>
    public interface IApplication
    {
        object TryFindResource(object resourceKey);

        void ShutDown();
    }
}
