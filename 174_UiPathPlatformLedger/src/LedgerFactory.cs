/*
 * Builds ledger components from configuration on demand. Each Get method finds the first
 * configuration entry whose ComponentId matches, resolves a fresh transient instance from a static
 * service provider, and copies that entry's settings onto it. ConfigureLedgerTypes must run first;
 * until then the provider is null and every lookup that reaches resolution returns null. The
 * pub/sub and subscriber-provider composites build their parts by calling the other Get methods
 * with the part's ComponentId.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.Provider;
using UiPath.Platform.Ledger.PubSub;
using UiPath.Platform.Ledger.Subscribers;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Managers;
using UiPath.Platform.Ledger.SubProv;
using UiPath.Platform.Ledger.Core.Common;

namespace UiPath.Platform.Ledger;

public class LedgerFactory(IOptions<LedgerConfiguration> config)
{
    /// <summary>
    /// Read from the options once at construction; replacing it later changes what every Get method
    /// sees.
    /// </summary>
    public LedgerConfiguration Config { set; get; } = config.Value;

    /// <summary>
    /// Static, so it is shared by all factory instances and replaced by each ConfigureLedgerTypes
    /// call.
    /// </summary>
    private static ServiceProvider? _serviceProvider;

    public bool IsEnabled()
    {
        // A null Config counts as disabled, so the Get methods return null instead of throwing.
        if (Config == null)
            return false;
        
        return Config.Enabled;
    }

    public static void ConfigureLedgerTypes(IServiceCollection services, ILedgerTelemetryProvider? ledgerTelemetryProvider=null)
    {
        // Without a supplied provider the null implementation is registered, so constructors that
        // ask for ILedgerTelemetryProvider can still be satisfied.
        if (ledgerTelemetryProvider == null)
            services.AddSingleton<ILedgerTelemetryProvider, NullTelemetryProvider>();
        else
            services.AddSingleton<ILedgerTelemetryProvider>(ledgerTelemetryProvider);
        
        // Transient, so each Get call receives a new object; the factory then sets properties on
        // it, which would leak between callers if the object were shared.
        services.AddTransient<LedgerSubscriberSql>();
        services.AddTransient<LedgerEFSqlProvider>();
        services.AddTransient<ILedgerSqlManager, LedgerManagerSql>();
        services.AddTransient<LedgerPubSub>();
        services.AddTransient<LedgerSubProv>();
        services.AddTransient<LedgerCleanerSql>();
        services.AddTransient<LedgerDBContextExtension>();
        
        // The provider captures the registrations present at this moment; services added to the
        // collection afterwards are not visible to the factory.
        _serviceProvider = services.BuildServiceProvider();
    }

    public ILedgerPublisher? GetNewLedgerPublisher(string publisherId)
    {
        if (!IsEnabled())
            return null;

        var pub = Config.Publishers?.Where(x => x.ComponentId == publisherId).FirstOrDefault();
        
        return null;
    }
    
    public ILedgerSubscriber? GetNewLedgerSubscriber(string subscriberId)
    {
        if (!IsEnabled())
            return null;

        // With duplicate ComponentIds the first entry wins; a null Subscribers list yields null
        // here and the method returns null.
        var sub = Config.Subscribers?.Where(x => x.ComponentId == subscriberId).FirstOrDefault();
        if (sub is null)
            return null;
        
        // Null here means ConfigureLedgerTypes has not run or the type is not registered.
        var subscriber = _serviceProvider?.GetService<LedgerSubscriberSql>();
        if (subscriber is null)
            return null;
        
        // The component's own Enabled flag comes from its entry, so it can be false while the
        // ledger as a whole is enabled.
        subscriber.Enabled = sub.Enabled;
        subscriber.EnabledDeadLetterQueue = sub.EnabledDeadLetterQueue;
        subscriber.ComponentId = sub.ComponentId;
        subscriber.ConnectionString = sub.ConnectionString;
        subscriber.LedgerSubscriberDeliveryType = sub.LedgerSubscriberDeliveryType;
        subscriber.LedgerSubscriberReliability = sub.LedgerSubscriberReliability;
        subscriber.Context = sub.Context;
        subscriber.EstablishNewConnection = sub.EstablishNewConnection;

        return subscriber;
    }

    public ILedgerCleaner? GetNewLedgerCleaner(string cleanerId)
    {
        if (!IsEnabled())
            return null;

        // Same lookup rule as for subscribers: first matching ComponentId, null when the list or
        // the match is missing.
        var c = Config.Cleaners?.Where(x => x.ComponentId == cleanerId).FirstOrDefault();
        if (c is null)
            return null;
        
        var cleaner = _serviceProvider?.GetService<LedgerCleanerSql>();
        if (cleaner is null)
            return null;
        
        cleaner.Enabled = c.Enabled;
        cleaner.ComponentId = c.ComponentId;
        cleaner.ConnectionString = c.ConnectionString;
        cleaner.EstablishNewConnection = c.EstablishNewConnection;
        cleaner.Context = c.Context;
    
        return cleaner;
    }
    
    public ILedgerProvider? GetNewLedgerProvider(string providerId)
    {
        if (!IsEnabled())
            return null;

        var p = Config.Providers?.Where(x => x.ComponentId == providerId).FirstOrDefault();
        if (p is null)
            return null;
        
        var provider = _serviceProvider?.GetService<LedgerEFSqlProvider>();
        if (provider is null)
            return null;
        
        // Only these three settings are copied; the database context is not set here.
        provider.Enabled = p.Enabled;
        provider.ComponentId = p.ComponentId;
        provider.ConnectionString = p.ConnectionString;
    
        return provider;
    }
    
    public ILedgerPubSub? GetNewLedgerPubSub(string pubSubId)
    {
        if (!IsEnabled())
            return null;

        var ps = Config.PubSubs?.Where(x => x.ComponentId == pubSubId).FirstOrDefault();
        if (ps is null)
            return null;
        
        var pubSub = _serviceProvider?.GetService<LedgerPubSub>();
        if (pubSub is null)
            return null;
        
        pubSub.Enabled = ps.Enabled;
        pubSub.ComponentId = ps.ComponentId;
        // Each part is built independently by its ComponentId, getting its own instance and
        // settings; a part whose lookup fails is left as null on the composite.
        pubSub.Publisher = GetNewLedgerPublisher(ps.Publisher.ComponentId);
        pubSub.Subscriber = GetNewLedgerSubscriber(ps.Subscriber.ComponentId);
    
        return pubSub;
    }
    
    public ILedgerSubProv? GetNewLedgerSubProv(string subProvId)
    {
        if (!IsEnabled())
            return null;

        var sp = Config.SubProv?.Where(x => x.ComponentId == subProvId).FirstOrDefault();
        if (sp is null)
            return null;
        
        var ledgerSubProv = _serviceProvider?.GetService<LedgerSubProv>();
        if (ledgerSubProv is null)
            return null;
        
        ledgerSubProv.Enabled = sp.Enabled;
        ledgerSubProv.ComponentId = sp.ComponentId;
        // Mirrors the pub/sub case: the provider and subscriber are looked up separately and
        // either may end up null.
        ledgerSubProv.Provider = GetNewLedgerProvider(sp.Provider.ComponentId);
        ledgerSubProv.Subscriber = GetNewLedgerSubscriber(sp.Subscriber.ComponentId);
    
        return ledgerSubProv;
    }
}
