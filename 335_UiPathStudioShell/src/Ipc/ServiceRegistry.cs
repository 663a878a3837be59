/*
 * Registers the IPC server, endpoint and operations types in two phases: one before a profile is
 * loaded and one for a profile.
 */
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.LegacyStudio;
using UiPath.Studio.Ipc.Shared.Configuration;
using UiPath.Studio.Shell.LegacyStudio.Ipc;

namespace UiPath.Studio.Shell.Ipc;

internal static class ServiceRegistry
{
    public static void RegisterBeforeProfile(IServiceLocator serviceLocator, Func<IServiceLocator> getServiceLocator)
    {
        Studio.Ipc.Shared.Configuration.ServiceRegistry.RegisterServerServices(serviceLocator);
        serviceLocator.RegisterType<ILegacyStudioControlServer, LegacyStudioControlServer>();
        // The single LegacyStudioEndpoint type is registered under both its endpoint interface and
        // IStandardStudioOperations.
        serviceLocator.RegisterType<ILegacyStudioEndpoint, IStandardStudioOperations, LegacyStudioEndpoint>();

        // The factory resolves lazily when invoked, so the operations registration from
        // RegisterForProfile must exist by the time NotifyReady calls it.
        serviceLocator.RegisterInstance<Func<ILegacyStudioOperations>>(() => getServiceLocator().ResolveType<ILegacyStudioOperations>());
    }

    public static void RegisterForProfile(IServiceLocator serviceLocator)
    {
        serviceLocator.RegisterType<ILegacyStudioOperations, LegacyStudioOperations>();
    }
}
