/*
 * Shortcuts that register SQL-backed subscribers, providers and cleaners through the builder. The
 * name is captured in the closure and used only when the container first resolves the singleton,
 * not when the shortcut is called.
 */
using UiPath.Platform.Ledger.Interfaces;

namespace UiPath.Platform.Ledger.EntityFrameworkCore;

public static class LedgerBuilderExtensions
{
    public static ILedgerBuilder AddSqlSubscriber(this ILedgerBuilder builder, string subscriberName)
    {
        // T is fixed to the interface, so whatever concrete object is built is registered as an
        // ILedgerSubscriber.
        return builder
            .AddSubscriber<ILedgerSubscriber>(sp => sp.BuildLedgerSqlSubscriber(subscriberName));
    }
    
    public static ILedgerBuilder AddSqlProvider(this ILedgerBuilder builder, string providerName)
    {
        return builder
            .AddProvider<ILedgerProvider>(sp => sp.BuildLedgerSqlProvider(providerName));
    }
    
    public static ILedgerBuilder AddSqlCleaner(this ILedgerBuilder builder, string cleanerName)
    {
        return builder
            .AddCleaner<ILedgerCleaner>(sp => sp.BuildLedgerSqlCleaner(cleanerName));
    }
    
}
