using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.Desktop.Wrappers
{
    /// <summary>
    /// Registers the desktop wrappers that are services; RetriableClipboard is static and needs none.
    /// </summary>
    public static class ServiceRegistry
    {
        public static void Register(IServiceLocator serviceLocator)
        {
        }
    }
}
