/*
 * Builds SQL-backed ledger subscribers, providers and cleaners from named entries in the
 * registered LedgerConfiguration options. Each method takes the same path: it rejects a null id,
 * looks up the named section, throws ArgumentException if that section is absent, and then copies
 * its settings onto a new instance. LedgerConfiguration options must be registered, since
 * GetRequiredService throws otherwise. Logging and telemetry are optional, and the subscriber and
 * cleaner fall back to null implementations when they are not registered. Every call builds fresh
 * objects and caches nothing.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.Managers;
using UiPath.Platform.Ledger.Provider;
using UiPath.Platform.Ledger.Subscribers;

namespace UiPath.Platform.Ledger.EntityFrameworkCore;

public static class ServiceProviderExtensions
{
    public static ILedgerSubscriber BuildLedgerSqlSubscriber(
        this IServiceProvider serviceProvider, string subscriberId)
    {
        // A null id fails here with ArgumentNullException rather than reaching the configuration
        // lookup.
        ArgumentNullException.ThrowIfNull(subscriberId);

        var config = serviceProvider.GetRequiredService<IOptions<LedgerConfiguration>>()
            .Value.GetSubscriber(subscriberId);

        if (config == null)
        {
            throw new ArgumentException($"Unable to initialize Ledger Subscriber {subscriberId}. The configuration is missing.");
        }

        // GetService returns null when no factory is registered, so the null-conditional calls
        // below skip CreateLogger and use the null loggers instead.
        var loggerFactory = serviceProvider.GetService<ILoggerFactory>();
        var telemetryProvider = serviceProvider.GetService<ILedgerTelemetryProvider>() ?? NullTelemetryProvider.Instance;
        var managerLogger = loggerFactory?.CreateLogger<LedgerManagerSql>() ?? NullLogger<LedgerManagerSql>.Instance;
        var subscriberLogger = loggerFactory?.CreateLogger<LedgerSubscriberSql>() ?? NullLogger<LedgerSubscriberSql>.Instance;
        // The manager and the subscriber share one telemetry provider, but each gets a logger for
        // its own category.
        var manager = new LedgerManagerSql(managerLogger, telemetryProvider);
        // Each configured topic string becomes a LedgerTopic whose EntityType and TopicName are
        // the same value, so a topic "Orders" yields EntityType "Orders" and TopicName "Orders".
        return new LedgerSubscriberSql(manager, subscriberLogger)
        {
            Enabled = config.Enabled,
            EnabledDeadLetterQueue = config.EnabledDeadLetterQueue,
            ComponentId = config.ComponentId,
            ConnectionString = config.ConnectionString,
            LedgerSubscriberDeliveryType = config.LedgerSubscriberDeliveryType,
            LedgerSubscriberReliability = config.LedgerSubscriberReliability,
            Context = config.Context,
            EstablishNewConnection = config.EstablishNewConnection,
            Topics = config.Topics.Select(x => new LedgerTopic
            {
                EntityType = x,
                TopicName = x
            })
        };
    }

    public static ILedgerProvider BuildLedgerSqlProvider(
        this IServiceProvider serviceProvider, string providerId)
    {
        ArgumentNullException.ThrowIfNull(providerId);

        var config = serviceProvider.GetRequiredService<IOptions<LedgerConfiguration>>()
            .Value.GetProvider(providerId);

        if (config == null)
        {
            throw new ArgumentException($"Unable to initialize Ledger Provider {providerId}. The configuration is missing.");
        }

        // The provider takes only the enabled flag, component id and connection string, and it has
        // no logger or telemetry dependency.
        return new LedgerEFSqlProvider
        {
            Enabled = config.Enabled,
            ComponentId = config.ComponentId,
            ConnectionString = config.ConnectionString
        };
    }

    public static ILedgerCleaner BuildLedgerSqlCleaner(
        this IServiceProvider serviceProvider, string cleanerId)
    {
        ArgumentNullException.ThrowIfNull(cleanerId);

        var config = serviceProvider.GetRequiredService<IOptions<LedgerConfiguration>>()
            .Value.GetCleaner(cleanerId);

        if (config == null)
        {
            throw new ArgumentException($"Unable to initialize Ledger Cleaner {cleanerId}. The configuration is missing.");
        }

        var loggerFactory = serviceProvider.GetService<ILoggerFactory>();
        var telemetryProvider = serviceProvider.GetService<ILedgerTelemetryProvider>() ?? NullTelemetryProvider.Instance;
        var cleanerLogger = loggerFactory?.CreateLogger<LedgerCleanerSql>() ?? NullLogger<LedgerCleanerSql>.Instance;
        // The cleaner copies the connection settings of the subscriber but not its delivery,
        // reliability, dead-letter or topic options.
        return new LedgerCleanerSql(cleanerLogger, telemetryProvider)
        {
            Enabled = config.Enabled,
            ComponentId = config.ComponentId,
            ConnectionString = config.ConnectionString,
            Context = config.Context,
            EstablishNewConnection = config.EstablishNewConnection
        };
    }
}
