/*
 * ABP module that wires up webhook delivery in three lifecycle stages. PreInitialize makes the
 * config object available to other modules. Initialize always registers a fallback null event bus.
 * When the module is enabled, Initialize also registers the ping event and the real services.
 * PostInitialize runs after every module has initialized. If enabled, it starts the delivery
 * worker and registers the interceptor types collected in the event registry. While disabled, only
 * the fallback bus and the config exist.
 */
using System.Linq;
using Abp.Modules;
using Abp.Reflection.Extensions;
using Castle.Core.Logging;
using Castle.MicroKernel.Registration;
using Abp.Threading.BackgroundWorkers;
using UiPath.Orchestrator.Webhooks.Configuration;
using UiPath.Orchestrator.Webhooks.Core;
using UiPath.Orchestrator.Webhooks.Dto;
using UiPath.Orchestrator.Webhooks.Interception;
using UiPath.Orchestrator.Webhooks.Serialization;
using Abp.Dependency;

namespace UiPath.Orchestrator.Webhooks;

/// <summary>
///    This module enables publication of custom events to subscribing webhooks.
/// </summary>
public sealed class UiPathWebhooksModule : AbpModule
{
    /// <summary>
    ///    Gets the configuration instance of this module.
    /// </summary>
    public UiPathWebhooksConfig WebhooksConfiguration => Configuration?.Modules.Webhooks();

    /// <summary>
    ///    Gets the value indicating if the webhooks module is enabled or disabled.
    /// </summary>
    public bool Enabled => WebhooksConfiguration?.Enabled ?? false;

    /// <summary>
    /// Runs before any module's Initialize, so other modules' startup code can fetch and change the
    /// config through Configuration.Modules.Webhooks().
    /// </summary>
    public override void PreInitialize() => IocManager.RegisterIfNot<UiPathWebhooksConfig>();

    /// <summary>
    /// The null bus is registered whether or not the module is enabled, so IWebhookEventBus can
    /// always be resolved. Being a fallback, any other registration of the interface wins.
    /// </summary>
    public override void Initialize()
    {
        // Registrations

        // Register null implementation of webhook event bus as a fallback.
        IocManager.IocContainer.Register(
            Component.For<IWebhookEventBus>().Instance(NullWebhookEventBus.Instance).IsFallback()
        );

        // Configure and register default events
        if (Enabled)
        {
            // Named "ping" to match the Type value that PingEventDto sets on itself.
            WebhooksConfiguration.Event<PingEventDto>("ping", e =>
            {
                // Ping events should not be subscribable (they are targeted)
                e.NotSubscribable();
            });

            // Services are registered only when enabled, so a disabled module pulls in no worker,
            // buffer or HTTP clients.
            RegisterModuleDependencies(IocManager, WebhooksConfiguration.Registry);
        }
    }

    /// <summary>
    /// Placed after every module's Initialize so that interceptor filters added to the registry by
    /// other modules are included.
    /// </summary>
    public override void PostInitialize()
    {
        if (Enabled)
        {
            // The worker is resolved here, after all registrations are complete, so its
            // dependencies can be satisfied.
            RegisterBackgroundWorker(IocManager);

            RegisterEventInterceptors(IocManager, WebhooksConfiguration.Registry);
        }
    }

    /// <summary>
    ///    Registers the module's services.
    /// </summary>
    private static void RegisterModuleDependencies(IIocManager ioc, IEventRegistry eventRegistry)
    {
        // The serializer and request store are fallbacks that applications can replace. The
        // registry instance is the config's own, so configuration and runtime share one registry.
        // WebhookEventBusProxy is registered without fallback, so it overrides the null bus.
        ioc.IocContainer.Register(
            Component.For<IPayloadSerializer>()
                .Instance(new JsonPayloadSerializer())
                .IsFallback(),
            Component.For<IWebhookRequestStore>()
                .Instance(NullWebhookRequestStore.Instance)
                .IsFallback(),
            Component.For<IHttpClientFactory>()
                .ImplementedBy<DefaultHttpClientFactory>()
                .LifestyleSingleton(),
            Component.For<IWebhookRequestExecutor>()
                .ImplementedBy<PollyWebhookRequestExecutor>()
                .LifestyleSingleton(),
            Component.For<IEventRegistry>().Instance(eventRegistry),
            Component.For<IWebhookEventBuffer>()
                .ImplementedBy<InMemoryWebhookEventBuffer>()
                .LifestyleSingleton(),
            Component.For<IWebhookEventInterceptorInvoker>()
                .ImplementedBy<DefaultInterceptorInvoker>()
                .LifestyleSingleton(),
            Component.For<IWebhookWorker>()
                .ImplementedBy<DefaultWebhookWorker>()
                .LifestyleSingleton(),

            // Service-mode event bus implementations, resolved as ioc components
            Component.For<InMemoryWebhookEventBus>().LifestyleSingleton(),
            Component.For<LedgerWebhookEventBus>().LifestyleSingleton(),

            // Proxy
            Component.For<IWebhookEventBus>().ImplementedBy<WebhookEventBusProxy>().LifestyleSingleton()
        );
    }

    /// <summary>
    /// Each interceptor interface key maps to a list of implementation types, and every pair
    /// becomes its own component.
    /// </summary>
    private static void RegisterEventInterceptors(IIocManager iocManager, IEventRegistry eventRegistry)
    {
        // Pairs get names like "X_Y" from their key and implementation type names, so one
        // interface can have several implementations. Transient lifestyle means each resolve
        // builds new interceptor instances.
        var allRegistrations = from filter in eventRegistry.Filters
                               from impl in filter.Value
                               select Component.For(filter.Key)
                                               .ImplementedBy(impl)
                                               .Named(filter.Key?.ToString() + "_" + impl?.ToString())
                                               .LifestyleTransient();
        // ToArray runs the query exactly once and registers all components in a single call.
        iocManager.IocContainer.Register(allRegistrations.ToArray());
    }

    /// <summary>
    /// Resolves the singleton worker and hands it to ABP's background worker manager, which then
    /// controls its start and stop.
    /// </summary>
    private static void RegisterBackgroundWorker(IIocManager ioc)
    {
        var bwManager = ioc.Resolve<IBackgroundWorkerManager>();
        var worker = ioc.Resolve<IWebhookWorker>();

        bwManager.Add(worker);
    }
}
