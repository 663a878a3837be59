using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.App.Desktop.Wrappers
{
    /// <summary>
    /// Registers the desktop wrappers that are services.
    /// </summary>
    public static class ServiceRegistry
    {
        public static void Register(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IRetriableClipboard, RetriableClipboardWrapper>(RegistrationType.Singleton);
        }
    }
}
