using UiPath.Studio.Contracts;
using UiPath.Studio.Ipc.Shared.Wrappers;

namespace UiPath.Studio.Ipc.Shared.Configuration
{
    /// <summary>
    /// What a process needs to start a helper process of service TService (calling back through
    /// TCallback) and connect to it: the services that the IPC factories are built with.
    /// </summary>
    public static partial class ServiceRegistry
    {
        public static void RegisterClientServices<TService, TCallback>(IServiceLocator serviceLocator)
            where TService : class
            where TCallback : class
        {
            serviceLocator.RegisterType<IProcessService, ProcessService>();
            serviceLocator.RegisterType<IpcFactoryBaseServices>(RegistrationType.Transient);
        }
    }
}
