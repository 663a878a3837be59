/*
 * Registers a secure store plugin locator during Initialize. Then PostInitialize, which runs after
 * every module's Initialize, resolves all locators with the register and logger and runs the
 * plugin bootstrap once.
 */
using Abp.Modules;
using Castle.Core.Logging;
using Castle.MicroKernel.Registration;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Orchestrator.PluginBootstrap
{
    [ExcludeFromCodeCoverage]
    public class PluginBootstrapModule : AbpModule
    {
        public override void Initialize()
        {
            IocManager.IocContainer.Register(
                Component.For<IPluginsLocator>()
                    .ImplementedBy<SecureStorePluginsLocator>()
                    .DependsOn(Dependency.OnValue("pluginsPath", string.Empty))
                    .Named("SecureStorePluginsLocator").IsDefault()
                    .LifestyleTransient());
        }

        public override void PostInitialize()
        {
            var container = IocManager.IocContainer;
            var pluginLocator = container.ResolveAll<IPluginsLocator>();
            var pluginRegister = container.Resolve<IPluginRegister>();
            var logger = container.Resolve<ILogger>();
            var pluginBootstrap = new PluginBootstrap(pluginLocator, pluginRegister, new AssemblyValidator(), new AssemblyLoader(), logger);
            pluginBootstrap.Register();
        }
    }
}
