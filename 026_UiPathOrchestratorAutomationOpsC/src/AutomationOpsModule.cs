/*
 * Registers the AutomationOps governance and pipelines clients and the governance event handler,
 * each behind its own feature flag, as default singletons. After initialization, it attaches a
 * service bus listener for governance change events, built from the AutomationOps service bus
 * options.
 */
using Abp.Modules;
using Castle.MicroKernel.Registration;
using UiPath.Orchestrator.AutomationOps.Governance;
using UiPath.Orchestrator.AutomationOps.Pipelines;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.ServiceBus.Core;

namespace UiPath.Orchestrator.AutomationOps.Core;

[DependsOn(typeof(ServiceBusModule))]
public sealed class AutomationOpsModule : UiAbpModule
{
    public override void Initialize()
    {
        if (IocManager.Options<FeatureOptions>().AutomationOpsGovernanceModuleEnabled)
        {
            // IsDefault makes these implementations win over any other registration of the same
            // service interface.
            IocManager.IocContainer.Register(
                Component.For<IGovernanceClient>()
                    .ImplementedBy<AutomationOpsGovernanceClient>()
                    .IsDefault()
                    .LifestyleSingleton(),

                // AutomationOps Governance
                Component.For<IServiceBusEventHandler<AutomationOpsGovernanceChangeEvent>>()
                    .ImplementedBy<AutomationOpsGovernanceChangedEventHandler>()
                    .Named(nameof(AutomationOpsGovernanceChangedEventHandler))
                    .IsDefault()
                    .LifestyleSingleton());
        }

        // The pipelines client is checked separately, so either module can be switched on without
        // the other.
        if (IocManager.Options<FeatureOptions>().AutomationOpsPipelinesModuleEnabled)
        {
            IocManager.IocContainer.Register(
                Component.For<IPipelinesClient>()
                    .ImplementedBy<AutomationOpsPipelinesClient>()
                    .IsDefault()
                    .LifestyleSingleton());
        }
    }

    /// <summary>
    /// The listener connection is added here without checking the governance flag, so it is
    /// attached whether or not the handler was registered above.
    /// </summary>
    public override void PostInitialize()
    {
        using var scope = IocManager.CreateScope();
        scope.Resolve<IServiceBusWorkerManager>()
            .AddConnection<AutomationOpsGovernanceChangeEvent>(IocManager.Options<AutomationOpsServiceBusConfiguration>().ToServiceBusListenerConfig());
    }
}
