/*
 * Gathers ledger component registrations into a service collection. Each Add method wraps the
 * caller's factory in a singleton registration keyed by the component interface, not by T, and
 * returns the same builder so calls can be chained. The configuration passed in is only kept and
 * exposed to callers.
 */
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Interfaces;

namespace UiPath.Platform.Ledger.EntityFrameworkCore;

public class LedgerBuilder : ILedgerBuilder
{
    private readonly IServiceCollection _services;
    private readonly LedgerConfiguration _config;

    public LedgerConfiguration Configuration => _config;
    public IServiceCollection Services => _services;
    
    public LedgerBuilder(IServiceCollection serviceCollection, LedgerConfiguration config)
    {
        _services = serviceCollection;
        _config = config;
    }

    public ILedgerBuilder AddSubscriber<T>(Func<IServiceProvider, T> ledgerSubscriberProvider)
        where T : ILedgerSubscriber
    {
        // Each call adds another ILedgerSubscriber registration, so several subscribers accumulate
        // and resolving IEnumerable<ILedgerSubscriber> yields all of them; the factory runs once,
        // on first resolution.
        _services.AddSingleton<ILedgerSubscriber>(sp => ledgerSubscriberProvider(sp));
        return this;
    }

    public ILedgerBuilder AddCleaner<T>(Func<IServiceProvider, T> ledgerCleanerProvider)
        where T : ILedgerCleaner
    {
        _services.AddSingleton<ILedgerCleaner>(sp => ledgerCleanerProvider(sp));
        return this;
    }
    
    public ILedgerBuilder AddProvider<T>(Func<IServiceProvider, T> ledgerProvider)
        where T : ILedgerProvider
    {
        _services.AddSingleton<ILedgerProvider>(sp => ledgerProvider(sp));
        return this;
    }
    
    public ILedgerBuilder AddPublisher<T>(Func<IServiceProvider, T> ledgerPublisherProvider)
        where T : ILedgerPublisher
    {
        _services.AddSingleton<ILedgerPublisher>(sp => ledgerPublisherProvider(sp));
        return this;
    }
}
