/*
 * Holds the module's settings and event registry, and adds fluent helpers to fill them in at
 * startup. Webhooks() fetches the single config instance from ABP's startup configuration.
 * ScanAssemblyEvents hands an assembly to the registry for discovery. The Event overloads register
 * or reopen an event type: the registry keeps one metadata entry per CLR type. A configurator
 * wraps that entry, sets the event's name, then runs the caller's optional setup action. Calling
 * Event twice for the same type reconfigures the existing entry rather than adding a second one.
 */
using System;
using System.Reflection;
using Abp.Configuration.Startup;
using UiPath.Orchestrator.Webhooks.Configuration;
using UiPath.Orchestrator.Webhooks.Dto;

namespace UiPath.Orchestrator.Webhooks;

/// <summary>
///    Configures the Orchestrator webhooks module.
/// </summary>
public sealed class UiPathWebhooksConfig
{
    /// <summary>
    ///    Gets or sets the Boolean value indicating if the webhooks module is enabled or not.
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    ///    Gets or sets the maximum number of items that can be kept in the events queue.
    ///    Defaults to 1000, if set to zero then the queue has no capacity limit.
    /// </summary>
    public int MaxQueueCapacity { get; set; } = 1_000;

    /// <summary>
    ///    Gets or sets the maximum number of webhook worker instances created on each host.  
    ///    Defaults to 1. Set to higher value to increase the parallelism of webhook request
    ///    execution on each node in an environment with multiple hosts.
    /// </summary>
    public int MaxWorkerCount { get; set; } = 1;

    /// <summary>
    ///    Gets or sets the User-Agent HTTP header value that will be used on each webhook request
    ///    execution request. Defaults to 'UiPath-Orchestrator/Webhooks'
    /// </summary>
    public string HttpClientUserAgent { get; set; } = "UiPath-Orchestrator/Webhooks";

    /// <summary>
    ///    Configuration for request timeouts, concurrency limits and retries.
    /// </summary>
    public WebhookRequestLimits RequestLimits { get; } = new WebhookRequestLimits();

    /// <summary>
    ///    Gets the registry of all known event types.
    /// </summary>
    public IEventRegistry Registry { get; } = new EventRegistry();
}

/// <summary>
///    Fluent extension methods for the <see cref="UiPathWebhooksConfig"/> type.
/// </summary>
public static class UiPathWebhooksConfigExtensions
{
    /// <summary>
    ///    Obtain a reference to the <see cref="UiPathWebhooksConfig"/> instance.
    /// </summary>
    /// <param name="moduleConfigurations">Module configurations.</param>
    /// <returns></returns>
    public static UiPathWebhooksConfig Webhooks(this IModuleConfigurations moduleConfigurations) =>
        moduleConfigurations.AbpConfiguration.Get<UiPathWebhooksConfig>();

    /// <summary>
    ///    Scans an assembly for classes that implement <see cref="IWebhookEventDto"/> and registers them as
    ///    allowed webhook event types.
    /// </summary>
    /// <param name="cfg">Configuration instance.</param>
    /// <param name="assembly">The assembly to scan.</param>
    /// <param name="filter">Predicate to filter event types sought.</param>
    public static void ScanAssemblyEvents(this UiPathWebhooksConfig cfg, Assembly assembly, Predicate<Type> filter)
        => cfg.Registry.ScanAssemblyForEvents(assembly ?? throw new ArgumentNullException(nameof(assembly)), filter);

    /// <summary>
    ///    Registers or accesses an event type and configures it.
    /// </summary>
    /// <typeparam name="T">The event (DTO) type.</typeparam>
    /// <param name="cfg">The configuration instance.</param>
    /// <param name="configure">The configuration action or 'null' to just register the event type.</param>
    public static void Event<T>(this UiPathWebhooksConfig cfg, Action<IEventConfigurator<T>> configure = null)
        where T : WebhookEventDto => Event(cfg, typeof(T).Name, configure);

    /// <summary>
    ///    Registers or accesses an event type and configures it.
    /// </summary>
    /// <typeparam name="T">The event (DTO) type.</typeparam>
    /// <param name="cfg">The configuration instance.</param>
    /// <param name="name">Custom name for the event.</param>
    /// <param name="configure">The configuration action or 'null' to just register the event type.</param>
    public static void Event<T>(this UiPathWebhooksConfig cfg, string name, Action<IEventConfigurator<T>> configure = null)
        where T : WebhookEventDto
    {
        // Keyed by CLR type, so repeated Event calls for the same T get the same metadata back.
        var metadata = cfg.Registry.GetOrAdd(typeof(T));
        // The configurator writes through to the shared registry and metadata, so nothing has to
        // be stored back after configuration.
        var configurator = new EventConfigurator<T>(cfg.Registry, metadata);
        // Runs before the caller's action. In the overload without a name, this is the bare class
        // name, e.g. "PingEventDto".
        configurator.Named(name);
        // A null action leaves the type registered and named, with no further settings.
        configure?.Invoke(configurator);
    }
}
