using UiPath.Studio.Contracts;
using UiPath.Studio.Ipc.Shared.Wrappers;

namespace UiPath.Studio.Ipc.Shared.Configuration
{
    public static partial class ServiceRegistry
    {
        /// <summary>
        /// What a helper process needs to serve its contract: the host builder that its server is
        /// made with, and the monitor that ends it with the process that started it.
        /// </summary>
        public static void RegisterServerServices(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<ServiceHostBuilderWrapper>(RegistrationType.Transient);
            serviceLocator.RegisterType<IParentProcessMonitor, ParentProcessMonitor>();
        }
    }
}
