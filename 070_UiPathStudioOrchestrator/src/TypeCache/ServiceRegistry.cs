/*
 * Registers the type cache client service with the given service locator, mapping its interface to
 * the concrete class with singleton registration.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Studio.Contracts;
using UiPath.Studio.Orchestrator.TypeCache.Services;

namespace UiPath.Studio.Orchestrator.TypeCache
{
    [ExcludeFromCodeCoverage]
    public static class ServiceRegistry
    {
        public static void RegisterCore(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<ITypeCacheClientService, TypeCacheClientService>(RegistrationType.Singleton);
        }
    }
}
