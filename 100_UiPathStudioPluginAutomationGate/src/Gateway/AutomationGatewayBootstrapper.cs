/*
 * Nancy bootstrapper that connects the gateway's HTTP module to the plugin's gateway service.
 */
using System.Collections.Generic;
using Nancy;
using Nancy.Bootstrapper;
using Nancy.TinyIoc;
using UiPath.Studio.Plugin.AutomationGateway.Services;

namespace UiPath.Studio.Plugin.AutomationGateway.Gateway
{
    sealed class AutomationGatewayBootstrapper : DefaultNancyBootstrapper
    {
        readonly IAutomationGatewayService _service;

        public AutomationGatewayBootstrapper(IAutomationGatewayService service) => _service = service;

        protected override void ConfigureApplicationContainer(TinyIoCContainer container)
        {
            var modulesToRegister = new List<ModuleRegistration>()
            {
                new ModuleRegistration(typeof(AutomationGatewayModule))
            };
            // The module is registered in the per-request container, so a new instance serves each
            // request.
            RegisterRequestContainerModules(container, modulesToRegister);

            // The one service instance is registered so the module can receive it as a constructor
            // dependency.
            container.Register(_service);
        }
    }
}
