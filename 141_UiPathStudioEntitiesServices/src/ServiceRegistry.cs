using UiPath.Studio.Contracts;
using UiPath.Studio.Entities.Services;

namespace UiPath.Studio.Entities
{
    public static class ServiceRegistry
    {
        /// <summary>
        /// The entities installer, as installer and as restore service; its serializer is the host's.
        /// </summary>
        public static void Register(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IEntitiesInstaller, EntitiesInstaller>();
            serviceLocator.RegisterType<IEntitiesRestoreService, EntitiesInstaller>();
        }

        /// <summary>
        /// The project side of the installation.
        /// </summary>
        public static void RegisterProjectServices(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IEntitiesInstallerProjectService, EntitiesInstallerProjectService>();
        }
    }
}
