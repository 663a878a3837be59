/*
 * Entry point that wires ledger settings and components into dependency injection, registering
 * components only when the configured ledger is enabled.
 */
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Interfaces;

namespace UiPath.Platform.Ledger.EntityFrameworkCore;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddLedger(this IServiceCollection services,
        Action<LedgerConfiguration> configureOptions,
        Action<ILedgerBuilder> configureLedger)
    {
        ArgumentNullException.ThrowIfNull(configureLedger);
        ArgumentNullException.ThrowIfNull(configureOptions);

        var config = new LedgerConfiguration();
        // The options delegate runs here on a local copy so Enabled can be read now, before any
        // container exists.
        configureOptions(config);
        
        // The same delegate is registered again and runs once more when
        // IOptions<LedgerConfiguration> is built, so it must give the same result on each run.
        services.Configure(configureOptions);

        // When disabled, configureLedger is never invoked and no components are registered, but
        // the options registration above still happens.
        if (config.Enabled)
        {
            var builder = new LedgerBuilder(services, config);
            configureLedger(builder);
        }
        
        return services;
    }

}
