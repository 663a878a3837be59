/*
 * Keeps the Cosmos mapping from client secret to organization in step with ledger events about
 * client secrets. ProcessMessageAsync checks a feature flag and the event name prefix, then the
 * update method parses the custom data into a mapping whose secret is converted into a Cosmos
 * partition key and adds or deletes it depending on the exact event name.
 */
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.FeatureFlags;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Infrastructure.Data.CosmosDb.Interfaces;
using UiPath.Platform.Ledger.Model;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.IdentityServer.Application.Services
{
    public class ClientSecretToOrgnizationMappingMessageProcessingService : LedgerMessageProcessingServiceBase, ILedgerMessageProcessingService
    {
        private readonly IClientSecretToOrgnizationMappingRepository _clientSecretToOrgnizationMappingRepository;

        public ClientSecretToOrgnizationMappingMessageProcessingService(IOptionsMonitor<IdentityFeatureFlags> featureFlagsMonitor,
        IClientSecretToOrgnizationMappingRepository clientSecretToOrgnizationMappingRepository,
        IUiPathLogger<LedgerMessageProcessor> logger) : base(featureFlagsMonitor, logger)
        {
            _clientSecretToOrgnizationMappingRepository = clientSecretToOrgnizationMappingRepository;
        }

        public async Task<bool> ProcessMessageAsync(UiLedger uiLedgerEntity)
        {
            // With the write flag off the message counts as handled and is not redelivered, even
            // though nothing is written.
            if (!_featureFlagsMonitor.CurrentValue.EnableClientSecretToOrgnizationMappingCosmosWrite)
            {
                return true;
            }

            var eventName = uiLedgerEntity.EventName;

            // Only names that begin with the lowercase "clientsecret" go on; a null name or any
            // other prefix throws a LedgerException, which the caller records as a failure.
            if (eventName == null || !eventName.StartsWith("ClientSecret".ToLower()))
            {
                throw new LedgerException("EventName is unexpected. Can not process the Ledger message.");
            }

            await UpdateClientSecretToOrgnizationMappingInCosmosAsync(uiLedgerEntity);

            return true;
        }

        private async Task UpdateClientSecretToOrgnizationMappingInCosmosAsync(UiLedger uiLedgerEntity)
        {
            // Parsing runs before the switch, so malformed custom data throws even for an event
            // that would only be logged.
            var item = GetClientSecretToOrgnizationMappingFromCustomData(uiLedgerEntity.CustomData);
            var eventName = uiLedgerEntity.EventName;

            switch (eventName)
            {
                case "clientsecret.created":
                    await _clientSecretToOrgnizationMappingRepository.AddAsync(item);
                    break;
                case "clientsecret.deleted":
                    // The delete uses the converted secret built below, so adding and deleting the
                    // same secret target the same key.
                    await _clientSecretToOrgnizationMappingRepository.DeleteAsync(item.ClientSecret);
                    break;
                default:
                    // Other names that share the prefix, for example "clientsecret.updated", are
                    // logged and then reported as success.
                    _logger.LogWarning("UpdateClientSecretToOrgnizationMappingInCosmosAsync: Invalid Ledger EventName {eventName}", uiLedgerEntity.EventName.AsNotPii());
                    break;
            }
        }

        private Infrastructure.Data.CosmosDb.Model.ClientSecretToOrgnizationMapping GetClientSecretToOrgnizationMappingFromCustomData(string customData)
        {
            var clientSecretToOrgnizationMapping = LedgerHelper.GetLedgerDataFromCustomData<UiPath.IdentityServer.Infrastructure.Data.Entities.Ledger.LedgerClientSecretToOrgnizationMapping>(customData, _logger);

            // The raw secret is not stored; BuildCosmosPartitionKeyFromClientSecert converts it
            // first, and PartitionId becomes OrganizationId.
            return new Infrastructure.Data.CosmosDb.Model.ClientSecretToOrgnizationMapping { ClientSecret = LedgerHelper.BuildCosmosPartitionKeyFromClientSecert(clientSecretToOrgnizationMapping.ClientSecret), OrganizationId = clientSecretToOrgnizationMapping.PartitionId };
        }
    }
}
