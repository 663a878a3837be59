/*
 * Wires the database handoff into the service container. Register adds the shared IPC server
 * services, a lifecycle service and the handoff host, and Initialize later resolves the host and
 * starts it, logging a warning instead of throwing.
 */
using System;
using System.Diagnostics;
using UiPath.Studio.Contracts;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.Interop.Contracts;
using UiPath.Studio.Interop.Services;
using UiPath.Studio.Interop.Shared;
using UiPath.Studio.Ipc.Shared.Configuration;

namespace UiPath.Studio.Shell.Services.DatabaseHandoff;

internal static class ServiceRegistry
{
    public static void Register(IServiceLocator serviceLocator)
    {
        UiPath.Studio.Ipc.Shared.Configuration.ServiceRegistry.RegisterServerServices(serviceLocator);

        // The executor is passed as a delegate, so its resolution is deferred until the lifecycle
        // service invokes it rather than happening at registration.
        serviceLocator.RegisterType(resolver => new StudioLifecycleService(
            () => resolver.TryResolveType<IExclusiveDatabaseAccessExecutor>(),
            resolver.ResolveType<IProcessService>()));

        serviceLocator.RegisterType<StudioDatabaseHandoffHost>();
    }

    public static void Initialize(IServiceResolver serviceResolver)
    {
        try
        {
            // The returned task is discarded, so this catch sees failures in resolving or
            // constructing the host; errors inside Start are caught and traced there.
            serviceResolver.ResolveType<StudioDatabaseHandoffHost>().Start();
        }
        catch (Exception ex)
        {
            Trace.TraceWarning($"Studio database handoff initialization failed: {ex}");
        }
    }
}
