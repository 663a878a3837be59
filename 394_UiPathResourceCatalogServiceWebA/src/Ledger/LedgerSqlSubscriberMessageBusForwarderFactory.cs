/*
 * Builds a LedgerSqlSubscriberMessageBusForwarder from injected ledger services and SQL subscriber
 * options. Create decrypts the configured connection string with the config crypto provider and
 * passes it through EnsureEncryptOption. It writes the result back into the options object, then
 * hands that same options instance to the new forwarder along with the other dependencies.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Diagnostics.CodeAnalysis;
using UiPath.ConfigCrypto.Provider;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.SubscriberForwarders;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework.Helpers;
using UiPath.ResourceCatalogService.MessageBus.Forwarder;

namespace UiPath.ResourceCatalogService.Web.Api.Ledger
{
    [ExcludeFromCodeCoverage]
    public class LedgerSqlSubscriberMessageBusForwarderFactory
    {
        private readonly ILedgerForwarder _ledgerForwarder;
        private readonly ILedgerSqlManager _ledgerSqlManager;
        private readonly ILedgerTopicFactory _ledgerTopicFactory;
        private readonly ILoggerFactory _loggerFactory;
        private readonly IOptions<LedgerSubscriberSqlConfiguration> _ledgerSubscriberConfiguration;
        private readonly IConfigCryptoProvider _configCryptoProvider;

        public LedgerSqlSubscriberMessageBusForwarderFactory(
            ILedgerForwarder ledgerForwarder,
            ILedgerSqlManager ledgerSqlManager,
            ILedgerTopicFactory ledgerTopicFactory,
            ILoggerFactory loggerFactory,
            IOptions<LedgerSubscriberSqlConfiguration> ledgerSubscriberConfiguration,
            IConfigCryptoProvider configCryptoProvider)
        {
            _ledgerForwarder = ledgerForwarder;
            _ledgerSqlManager = ledgerSqlManager;
            _ledgerTopicFactory = ledgerTopicFactory;
            _loggerFactory = loggerFactory;
            _ledgerSubscriberConfiguration = ledgerSubscriberConfiguration;
            _configCryptoProvider = configCryptoProvider;
        }

        public LedgerSqlSubscriberMessageBusForwarder Create()
        {
            var connectionString = _configCryptoProvider.SymmetricDecrypt(_ledgerSubscriberConfiguration.Value.ConnectionString);
            // Mutates the shared options Value in place, so every holder of this IOptions
            // instance, including the forwarder built below, sees the converted string from now
            // on.
            _ledgerSubscriberConfiguration.Value.ConnectionString = connectionString.EnsureEncryptOption();

            // Constructed only after the options were rewritten, so the forwarder is handed the
            // converted connection string rather than the stored one.
            return new LedgerSqlSubscriberMessageBusForwarder(
                _ledgerForwarder,
                _ledgerSqlManager,
                _ledgerTopicFactory,
                _loggerFactory,
                _ledgerSubscriberConfiguration);
        }
    }
}
