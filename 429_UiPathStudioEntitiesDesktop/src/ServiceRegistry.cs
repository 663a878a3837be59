using UiPath.Studio.Contracts;
using UiPath.Studio.Entities.Desktop.Installer.Services;

namespace UiPath.Studio.Entities.Desktop
{
    public static class ServiceRegistry
    {
        /// <summary>
        /// Registers the desktop entities services: the installer's namespace check. The entities
        /// manager is registered by the host that holds it.
        /// </summary>
        public static void Register(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<NamespaceValidator>(RegistrationType.Transient);
        }
    }
}
