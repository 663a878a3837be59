/*
 * Stores, reads and clears the ServiceNow connection record for a connector id, keeps its password
 * protected through the data-protection service, and tells the hub the connector's capabilities by
 * sending an UpdateConnectorCapabilities message on the service bus. Update and delete open a
 * transaction unit of work, save entity changes, send the message, and complete the unit of work
 * last. Reads skip the unit of work. Update first pings ServiceNow with the new credentials and
 * turns ping failures into configuration exceptions with specific error codes. Results come back
 * as the connector's form fields filled from the entity.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.ServiceNow.Api;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.Domain;
using UiPath.TestManagementHub.ServiceNow.Connector.Persistence;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Services.Impl
{
    [UnitOfWork]
    public class ServiceNowConfigurationService : IServiceNowConfigurationService
    {
        private readonly IDbContextProvider<ServiceNowConnectorDbContext> _dbContextProvider;
        private readonly IServiceUtilities<ServiceNowConfigurationService> _serviceUtilities;
        private readonly IDataProtectionService _dataProtectionService;
        private readonly IServiceNowApiClientFactory _clientFactory;

        public ServiceNowConfigurationService(
            IDbContextProvider<ServiceNowConnectorDbContext> dbContextProvider,
            IServiceUtilities<ServiceNowConfigurationService> serviceUtilities,
            IDataProtectionService dataProtectionService,
            IServiceNowApiClientFactory clientFactory)
        {
            // Each dependency is checked here, so a missing registration fails at construction
            // rather than at the first call that uses it.
            _dbContextProvider = dbContextProvider ?? throw new ArgumentNullException(nameof(dbContextProvider));
            _serviceUtilities = serviceUtilities ?? throw new ArgumentNullException(nameof(serviceUtilities));
            _dataProtectionService = dataProtectionService ?? throw new ArgumentNullException(nameof(dataProtectionService));
            _clientFactory = clientFactory ?? throw new ArgumentNullException(nameof(clientFactory));
        }

        /// <summary>
        /// The row is kept but emptied, and a missing row throws not-found. The message carries
        /// Guid.Empty because no correlation id is supplied here.
        /// </summary>
        public async Task DeleteConfigurationAsync(Guid connectorId)
        {
            _serviceUtilities.Logger.LogInformation($"DeleteConfigurationAsync {connectorId}");
            using var uow = _serviceUtilities.CreateTransactionUow(_dbContextProvider);
            var entity = await GetConnectionByConnectorIdAsync(connectorId);
            entity.ServerUrl = string.Empty;
            entity.UserName = string.Empty;
            entity.Password = string.Empty;
            // "None" makes UpdateConnectorConfigurationAsync report SyncDefects as false.
            entity.DefectType = "None";
            // Clearing the token means a later UpdateConfigurationAsync will issue a fresh one.
            entity.Token = string.Empty;
            await uow.SaveChangesAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
            await UpdateConnectorConfigurationAsync(entity, Guid.Empty);
            await uow.CompleteAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
        }

        public async Task<IEnumerable<FormFieldDto>> GetConfigurationAsync(Guid connectorId)
        {
            _serviceUtilities.Logger.LogInformation($"GetConfigurationAsync {connectorId}");
            var entity = await GetConnectionByConnectorIdAsync(connectorId);
            // The stored protected password is unprotected, so the returned password field holds
            // the plain value.
            var password = await DecryptPasswordAsync(entity.Password);
            return ConvertEntityToFormFields(entity, password);
        }

        public async Task<IEnumerable<FormFieldDto>> UpdateConfigurationAsync(UpdateServiceNowConfiguration configuration)
        {
            _serviceUtilities.Logger.LogInformation($"UpdateConfigurationAsync {configuration}");
            using var uow = _serviceUtilities.CreateTransactionUow(_dbContextProvider);
            var entity = await GetConnectionByConnectorIdAsync(configuration.Id);
            // The password is worked out before mapping. Exactly "***" keeps the stored protected
            // value as it is, and any other value, including an empty string, is protected as a
            // new password.
            var protectedPassword = configuration.Password == "***" ? entity.Password : await _dataProtectionService.ProtectAsync(configuration.Password);
            _serviceUtilities.Mapper.Map(configuration, entity);
            // Reassigned after Map, so whatever the mapper wrote into Password is replaced by the
            // protected value.
            entity.Password = protectedPassword;
            // A token is generated only when none exists, so it stays stable across updates. After
            // a delete it is empty, and the next update creates a new one.
            entity.Token = string.IsNullOrEmpty(entity.Token) ? Guid.NewGuid().ToString() : entity.Token;
            await uow.SaveChangesAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
            // This decrypts the stored value on both password paths, so the ping and the returned
            // fields always use the plain password.
            var password = await DecryptPasswordAsync(entity.Password);
            // The ping uses the URL and user name from the request, not from the entity.
            await PingAsync(configuration.ServerUrl, configuration.UserName, password);
            // The capability message is sent only after the connection is proven reachable, so a
            // failed ping leaves no message sent while the entity changes are not completed.
            await UpdateConnectorConfigurationAsync(entity, configuration.CorrelationId);
            await uow.CompleteAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
            return ConvertEntityToFormFields(entity, password);
        }

        public async Task<string> DecryptPasswordAsync(string encryptedPat)
        {
            return await _dataProtectionService.UnprotectAsync(encryptedPat);
        }

        private IEnumerable<FormFieldDto> ConvertEntityToFormFields(ServiceNowConnectionEntity entity, string password)
        {
            // The connector's form field set is filled by key. The apiKey field receives the
            // entity's Token.
            var formFields = ServiceNowConnector.GetFormFields();
            formFields["serverUrl"].SetValue(entity.ServerUrl);
            formFields["userName"].SetValue(entity.UserName);
            formFields["password"].SetValue(password);
            formFields["defectType"].SetValue(entity.DefectType);
            formFields["apiKey"].SetValue(entity.Token);
            return formFields.Values;
        }

        /// <summary>
        /// All three callers use the default, so a missing connection always throws and they never
        /// receive null.
        /// </summary>
        private async Task<ServiceNowConnectionEntity> GetConnectionByConnectorIdAsync(Guid connectorId, bool throwOnNotFound = true)
        {
            // The connection row is looked up with the connector id as its key.
            var entity = await _dbContextProvider.GetDbContext().Connections.FindByIdAsync(connectorId, _serviceUtilities.OperationContextAccessor.CancellationToken);
            if (entity is null && throwOnNotFound)
            {
                throw new CustomNotFoundException(ErrorCodes.NotFound_ConnectorConnection, new KeyValuePair<string, object>("id", connectorId));
            }
            return entity;
        }

        /// <summary>
        /// Starts from the connector's default capabilities and changes only SyncDefects, which is
        /// true unless DefectType is "None". For example, after a delete it is false and UpdateMode
        /// is Delete.
        /// </summary>
        private async Task UpdateConnectorConfigurationAsync(ServiceNowConnectionEntity entity, Guid correlationId)
        {
            var connector = new ServiceNowConnector();
            var capabilities = connector.GetDefaultCapabilities();
            capabilities.SyncDefects = entity.DefectType != "None";
            var connectorConfigUpdate = _serviceUtilities.Mapper.Map<UpdateConnectorCapabilities>(capabilities);
            // The message is addressed by the entity's Id, which is the connector id it was found
            // by.
            connectorConfigUpdate.Id = entity.Id;
            connectorConfigUpdate.CorrelationId = correlationId;
            // An empty server URL, as left by DeleteConfigurationAsync, tells the hub to delete
            // the connector rather than update it.
            connectorConfigUpdate.UpdateMode =
                string.IsNullOrEmpty(entity.ServerUrl) ?
                UpdateMode.Delete : UpdateMode.CreateOrUpdate;
            await _serviceUtilities.ServiceBus.Send(connectorConfigUpdate);
        }

        private async Task PingAsync(string url, string userName, string password)
        {
            // The client is created outside the try, so only failures raised by the ping call
            // itself are translated.
            var apiClient = _clientFactory.CreateApiClient(url, userName, password);
            try
            {
                await apiClient.PingAsync();
            }
            catch (JsonReaderException jEx)
            {
                throw new ConnectorConfigurationException(ApplicationErrorCode.OperationFailed, ErrorCodes.Validation_ServiceNow_ServerUrl_Wrong, jEx);
            }
            catch (UriFormatException uriExc)
            {
                throw new ConnectorConfigurationException(ApplicationErrorCode.OperationFailed, ErrorCodes.Validation_ServerUrl_Malformed, uriExc);
            }
            catch (HttpClientApiException apiException)
            {
                // A 401 becomes wrong user name or password and a 404 becomes wrong server URL.
                // Every other status code is reported as connection not reachable.
                switch (apiException.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        throw new ConnectorConfigurationException(ApplicationErrorCode.OperationFailed, ErrorCodes.Validation_ServiceNow_Wrong_Username_Or_Password, apiException);
                    case HttpStatusCode.NotFound:
                        throw new ConnectorConfigurationException(ApplicationErrorCode.OperationFailed, ErrorCodes.Validation_ServiceNow_ServerUrl_Wrong, apiException);
                    default:
                        throw new ConnectorConfigurationException(ApplicationErrorCode.OperationFailed, ErrorCodes.Validation_ServiceNow_Connection_Not_Reachable, apiException);
                }
            }
        }
    }
}
