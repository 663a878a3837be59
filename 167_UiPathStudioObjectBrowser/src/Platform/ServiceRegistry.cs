/*
 * Registers the file system proxy as a single instance for the shell and the client as a single
 * instance for workflows, under both client interfaces. Resolving the proxy in the shell domain
 * constructs it, which subscribes it to operation changes.
 */
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.ObjectBrowser.Platform.Interfaces;

namespace UiPath.Studio.ObjectBrowser.Platform
{
    internal static class ServiceRegistry
    {
        public static void RegisterShellServices(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IPlatformFileSystemProxy, PlatformFileSystemProxy>(RegistrationType.Single);
        }

        public static void RegisterWorkflowServices(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IPlatformFileSystem, IPlatformFileSystemProxyClient, PlatformFileSystemProxyClient>(RegistrationType.Single);
        }

        public static void InitializeInShellDomain(IServiceResolver serviceResolver)
        {
            serviceResolver.ResolveType<IPlatformFileSystemProxy>();
        }
    }
}
