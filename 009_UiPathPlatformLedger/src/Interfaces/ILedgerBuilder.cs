/*
 * Registers ledger components with the dependency injection container, each through a factory that
 * receives the IServiceProvider.
 */
using System;
using UiPath.Platform.Ledger.Config;

namespace UiPath.Platform.Ledger.Interfaces
{
    public interface ILedgerBuilder
    {

        LedgerConfiguration Configuration { get; }
        Microsoft.Extensions.DependencyInjection.IServiceCollection Services { get; }

        /// <summary>
        /// Each Add method returns the builder, so registrations can be chained one after another.
        /// </summary>
        ILedgerBuilder AddSubscriber<T>(Func<IServiceProvider, T> ledgerSubscriberProvider)
            where T : ILedgerSubscriber;

        ILedgerBuilder AddCleaner<T>(Func<IServiceProvider, T> ledgerCleanerProvider)
            where T : ILedgerCleaner;

        ILedgerBuilder AddProvider<T>(Func<IServiceProvider, T> ledgerProvider)
            where T : ILedgerProvider;


        ILedgerBuilder AddPublisher<T>(Func<IServiceProvider, T> ledgerPublisherProvider)
            where T : ILedgerPublisher;
    }
}
