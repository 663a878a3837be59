/*
 * Registers services with a service locator in two separate groups. RegisterInShellDomain adds the
 * debugger proxy and the robot bridge. RegisterInWorkflowDomain adds studio and user operations
 * built by proxy factories.
 */
using UiPath.Models;
using UiPath.Service.Api;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Robot.Services;

namespace UiPath.Studio.Plugin.Workflow.Robot
{
    public static class ServiceRegistry
    {
        public static void RegisterInShellDomain(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<DebuggerProxy>();
            serviceLocator.RegisterType<ILocalsProvider, IExpressionEvaluator, IExecutor, RobotStudioBridge>();
        }

        public static void RegisterInWorkflowDomain(IServiceLocator serviceLocator)
        {
            // Registered with a factory delegate, so StudioOperationsProxyFactory.Create supplies
            // the instance instead of the locator constructing it; the resolver argument is
            // unused.
            serviceLocator.RegisterType<IStudioOperations>(resolver => StudioOperationsProxyFactory.Create());
            serviceLocator.RegisterType<IUserOperations>(resolver => UserOperationsProxyFactory.Create());
        }
    }
}
