/*
 * Registers the plugin's services with Studio's service locator. The start-command handler is
 * registered by type, and the gateway service is registered as a singleton, so each resolved
 * handler gets the same gateway instance. Returning true reports that registration succeeded.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Plugin;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.AutomationGateway.Services;

namespace UiPath.Studio.Plugin.AutomationGateway.Configuration
{
    public sealed class ServiceRegistry : IStudioPluginServiceRegistry
    {
        public bool Register(IServiceLocator serviceLocator, IProfile profile)
        {
            serviceLocator.RegisterType<IAutomationStartCommandLineHandler, AutomationStartCommandLineHandler>();
            serviceLocator.RegisterType<IAutomationGatewayService, AutomationGatewayService>(RegistrationType.Singleton);
            return true;
        }
    }
}
