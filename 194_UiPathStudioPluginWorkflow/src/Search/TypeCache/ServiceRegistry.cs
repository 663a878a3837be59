/*
 * Registers the type cache services for two processes. The shell process gets a shell endpoint,
 * resolved at shell init to open communication with the project process. The project process gets
 * one singleton behind the endpoint, service and search-service interfaces, plus a transient
 * search location and transient cloud clients.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Orchestrator.Common.Services;
using UiPath.Studio.Orchestrator.TypeCache.Services;
using UiPath.Studio.Plugin.Workflow.Toolbox.TypeCache;

namespace UiPath.Studio.Plugin.Workflow.Search.TypeCache
{
    [ExcludeFromCodeCoverage]
    public static class ServiceRegistry
    {
        internal static void RegisterInShellProcess(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<ITypeCacheServiceShellEndpoint, TypeCacheServiceShellEndpoint>();
        }

        public static void RegisterInProjectProcess(IServiceLocator serviceLocator)
        {
            // A single singleton serves all three interfaces, so every resolve of any of them
            // returns the same instance and shares its state.
            serviceLocator.RegisterType<ITypeCacheServiceProjectEndpoint, ITypeCacheService, ITypeCacheSearchService, TypeCacheServiceProjectEndpoint>(
                RegistrationType.Singleton);
            serviceLocator.RegisterType<ActivityTypeCacheSearchLocation>(RegistrationType.Transient);

            serviceLocator.RegisterType<ICloudApiClient, CloudApiClient>(RegistrationType.Transient);
            serviceLocator.RegisterType<ITypeCacheClientService, TypeCacheClientService>(RegistrationType.Transient);
        }

        internal static void InitInShellProcess(IServiceResolver serviceResolver, IProfile profile)
        {
            // init communication with project process
            serviceResolver.ResolveType<ITypeCacheServiceShellEndpoint>();
        }
    }
}
