/*
 * Keeps the Cosmos mapping from client id to organization in step with ledger events about
 * external clients. ProcessMessageAsync checks a feature flag and the event name prefix, then the
 * update method parses the message's custom data and adds or deletes a mapping depending on the
 * exact event name.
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
    public class ClientIdToOrgnizationMappingMessageProcessingService : LedgerMessageProcessingServiceBase, ILedgerMessageProcessingService
    {
        private readonly IClientIdToOrgnizationMappingRepository _clientIdToOrgnizationMappingRepository;

        public ClientIdToOrgnizationMappingMessageProcessingService(IOptionsMonitor<IdentityFeatureFlags> featureFlagsMonitor,
        IClientIdToOrgnizationMappingRepository clientIdToOrgnizationMappingRepository,
        IUiPathLogger<LedgerMessageProcessor> logger) : base(featureFlagsMonitor, logger)
        {
            _clientIdToOrgnizationMappingRepository = clientIdToOrgnizationMappingRepository;
        }

        public async Task<bool> ProcessMessageAsync(UiLedger uiLedgerEntity)
        {
            // With the write flag off the message is reported as handled, so the ledger does not
            // redeliver it and nothing is written.
            if (!_featureFlagsMonitor.CurrentValue.EnableClientSecretToOrgnizationMappingCosmosWrite)
            {
                return true;
            }

            var eventName = uiLedgerEntity.EventName;

            // The prefix compared is the lowercase "externalclient"; a null name or any other
            // prefix throws, so the caller counts the message as failed.
            if (eventName == null || !eventName.StartsWith("ExternalClient".ToLower()))
            {
                throw new LedgerException("EventName is unexpected. Can not process the Ledger message.");
            }

            await UpdateClientIdToOrgnizationMappingInCosmosAsync(uiLedgerEntity);

            return true;
        }

        private async Task UpdateClientIdToOrgnizationMappingInCosmosAsync(UiLedger uiLedgerEntity)
        {
            // Custom data is parsed before the event name is examined, so a payload that cannot be
            // parsed fails even for event names that are later ignored.
            var item = GetClientIdToOrgnizationMappingFromCustomData(uiLedgerEntity.CustomData);
            var eventName = uiLedgerEntity.EventName;

            switch (eventName)
            {
                case "externalclient.created":
                    await _clientIdToOrgnizationMappingRepository.AddAsync(item);
                    break;
                case "externalclient.deleted":
                    // Deletion is keyed only by client id; the organization in the payload is not
                    // used.
                    await _clientIdToOrgnizationMappingRepository.DeleteAsync(item.ClientId);
                    break;
                default:
                    // An event such as "externalclient.updated" passes the prefix check but lands
                    // here, logging a warning and still returning success.
                    _logger.LogWarning("UpdateClientIdToOrgnizationMappingInCosmosAsync: Invalid Ledger EventName {eventName}", uiLedgerEntity.EventName.AsNotPii());
                    break;
            }
        }

        private Infrastructure.Data.CosmosDb.Model.ClientIdToOrgnizationMapping GetClientIdToOrgnizationMappingFromCustomData(string customData)
        {
            var clientIdToOrgnizationMapping = LedgerHelper.GetLedgerDataFromCustomData<UiPath.IdentityServer.Infrastructure.Data.Entities.Ledger.LedgerClientIdToOrgnizationMapping>(customData, _logger);

            // The ledger's PartitionId becomes the Cosmos OrganizationId.
            return new Infrastructure.Data.CosmosDb.Model.ClientIdToOrgnizationMapping { ClientId = clientIdToOrgnizationMapping.ClientId, OrganizationId = clientIdToOrgnizationMapping.PartitionId };
        }
    }
}
