/*
 * Manages the stored Jira connection settings for one connector: reading them as form fields,
 * creating or updating them, and clearing them. Each write loads the connection row by id and
 * changes it inside a transactional unit of work. It saves, then sends an
 * UpdateConnectorCapabilities message on the service bus, and only then commits. Create or update
 * also checks that the saved settings can reach Jira by fetching the configured project, and
 * rejects the change if that call fails. Subclasses supply the hook run before saving and the
 * conversion of the row into form fields.
 */
using System.Threading.Tasks;
using System;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using AutoMapper;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Jira.Connector.Domain;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Enums;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.Jira.Connector.Persistence;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.WebApiCommon.Service;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.Jira.Connector.Services.Impl
{
    /// <summary>
    /// Subclasses must implement OnBeforeSave, which only CreateOrUpdateConfigurationAsync calls,
    /// and ConvertEntityToFormFields, which both the read path and the create-or-update path use to
    /// build their result.
    /// </summary>
    [UnitOfWork(true, null)]
    public abstract class JiraConfigurationServiceBase : IJiraConfigurationService
    {
        protected readonly IDbContextProvider<JiraConnectorDbContext> _dbContextProvider;
        protected readonly IServiceUtilities<JiraConfigurationServiceBase> _serviceUtilities;
        protected readonly IJiraApiClientFactory _jiraApiClientfactory;
        protected readonly IDataProtectionService _dataProtectionService;
        protected readonly IJiraConnectorFactory _jiraConnectorFactory;

        /// <summary>
        /// Every dependency is required; a null argument throws ArgumentNullException naming that
        /// parameter.
        /// </summary>
        protected JiraConfigurationServiceBase(
            IDbContextProvider<JiraConnectorDbContext> dbContextProvider,
            IServiceUtilities<JiraConfigurationServiceBase> serviceUtilities,
            IJiraApiClientFactory jiraApiClientfactory,
            IDataProtectionService dataProtectionService,
            IJiraConnectorFactory jiraConnectorFactory)
        {
            _dbContextProvider = dbContextProvider ?? throw new ArgumentNullException(nameof(dbContextProvider));
            _serviceUtilities = serviceUtilities ?? throw new ArgumentNullException(nameof(serviceUtilities));
            _jiraApiClientfactory = jiraApiClientfactory ?? throw new ArgumentNullException(nameof(jiraApiClientfactory));
            _dataProtectionService = dataProtectionService ?? throw new ArgumentNullException(nameof(dataProtectionService));
            _jiraConnectorFactory = jiraConnectorFactory ?? throw new ArgumentNullException(nameof(jiraConnectorFactory));
        }

        /// <summary>
        /// Clears every address and credential instead of removing the row, so the connection id
        /// still resolves afterwards. With ServerUrl empty and DefectType "None", the capability
        /// message goes out with UpdateMode Delete and SyncDefects false.
        /// </summary>
        public async Task DeleteConfigurationAsync(Guid connectorId)
        {
            using var uow = _serviceUtilities.CreateTransactionUow(_dbContextProvider);

            var entity = await GetJiraConnectionEntityByIdAsync(connectorId);
            entity.ServerUrl = string.Empty;
            entity.WebUrl = string.Empty;
            entity.Username = string.Empty;
            entity.Password = string.Empty;
            entity.CloudApiToken = string.Empty;
            entity.ProjectKey = string.Empty;
            entity.Token = string.Empty;
            entity.DefectType = "None";

            await uow.SaveChangesAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
            // A newly constructed configuration is passed only to supply a CorrelationId, so the
            // message carries whatever value that new object holds rather than one from a caller.
            await UpdateConnectorConfigurationAsync(entity, new CreateOrUpdateJiraConfiguration());
            await uow.CompleteAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
        }

        public async Task<IEnumerable<FormFieldDto>> GetConfigurationAsync(Guid connectorId)
        {
            var entity = await GetJiraConnectionEntityByIdAsync(connectorId);
            return await ConvertEntityToFormFields(entity);
        }

        public async Task<IEnumerable<FormFieldDto>> CreateOrUpdateConfigurationAsync(Guid connectorId, CreateOrUpdateJiraConfiguration configuration)
        {
            using var uow = _serviceUtilities.CreateTransactionUow(_dbContextProvider);

            var entity = await GetJiraConnectionEntityByIdAsync(connectorId);
            SafeMap(configuration, entity);
            // Key-based encryption is set on every write.
            entity.EncryptionType = EncryptionType.Key;
            // The token is generated only when empty and then kept, so repeated updates leave it
            // unchanged; after DeleteConfigurationAsync empties it, the next save creates a new
            // one.
            entity.Token = string.IsNullOrEmpty(entity.Token) ? Guid.NewGuid().ToString() : entity.Token;

            // Runs after mapping and token setup but before the save, so a subclass can still
            // change the row that gets validated and stored.
            await OnBeforeSave(entity, configuration);

            // Changes are saved before the connection check, but the transaction only commits at
            // CompleteAsync; if validation throws, the unit of work is disposed uncommitted and no
            // capability message is sent.
            await uow.SaveChangesAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
            await ValidateConnection(entity);
            await UpdateConnectorConfigurationAsync(entity, configuration);

            await uow.CompleteAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);

            return await ConvertEntityToFormFields(entity);
        }

        /// <summary>
        /// Copies the request onto the tracked entity using the configured AutoMapper map;
        /// subclasses may override this to map fields differently.
        /// </summary>
        protected virtual void SafeMap(CreateOrUpdateJiraConfiguration configuration, JiraConnectionEntity entity)
        {
            _serviceUtilities.Mapper.Map(configuration, entity);
        }

        protected virtual async Task ValidateConnection(JiraConnectionEntity entity)
        {
            // Builds the API configuration from the saved entity and fetches the project by
            // ProjectKey. The returned project is discarded, because only success or failure
            // matters here.
            var configuration = _serviceUtilities.Mapper.Map<JiraConfiguration>(entity);
            try
            {
                await _jiraApiClientfactory
                    .CreateJiraApiClient(configuration)
                    .GetProjectByPrefixAsync(entity.ProjectKey);
            }
            catch (HttpClientApiException e)
            {
                // API errors keep their message and are rethrown as a validation error.
                throw new ConnectorConfigurationException(ApplicationErrorCode.VALIDATION_ERROR, e.Message, e);
            }
            catch (JsonReaderException e)
            {
                // A reply that cannot be parsed as JSON is reported as an incorrect server URL.
                throw new ConnectorConfigurationException(
                    ApplicationErrorCode.VALIDATION_ERROR,
                    ErrorCodes.Validation_JiraApi_Incorrect_ServerUrl,
                    e);
            }
        }

        protected async Task<JiraConnectionEntity> GetJiraConnectionEntityByIdAsync(Guid id)
        {
            var entity = await _dbContextProvider.GetDbContext().Connections.FindByIdAsync(id, _serviceUtilities.OperationContextAccessor.CancellationToken);

            // Callers never receive null: a missing row throws a not-found error carrying the
            // requested id.
            if (entity == null)
            {
                throw new CustomNotFoundException(ErrorCodes.NotFound_ConnectorConnection, new KeyValuePair<string, object>(nameof(id), id));
            }

            return entity;
        }

        protected abstract Task OnBeforeSave(JiraConnectionEntity entity, CreateOrUpdateJiraConfiguration configuration);

        protected abstract Task<IEnumerable<FormFieldDto>> ConvertEntityToFormFields(JiraConnectionEntity entity);

        protected async Task UpdateConnectorConfigurationAsync(JiraConnectionEntity entity, CreateOrUpdateJiraConfiguration configuration)
        {
            var connectorService = _jiraConnectorFactory.Get();
            // Starts from the connector's default capabilities and changes only SyncDefects.
            var capabilities = connectorService.GetDefaultCapabilities();
            // For example, DefectType "Bug" gives true, while "None" gives false.
            capabilities.SyncDefects = entity.DefectType != "None";

            var connectorConfigUpdate = _serviceUtilities.Mapper.Map<UpdateConnectorCapabilities>(capabilities);

            connectorConfigUpdate.Id = entity.Id;
            connectorConfigUpdate.CorrelationId = configuration.CorrelationId;
            // An empty ServerUrl marks the connection as removed. After DeleteConfigurationAsync
            // the mode is Delete, while a saved non-empty ServerUrl gives CreateOrUpdate.
            connectorConfigUpdate.UpdateMode = string.IsNullOrEmpty(entity.ServerUrl) ? UpdateMode.Delete : UpdateMode.CreateOrUpdate;
            await _serviceUtilities.ServiceBus.Send(connectorConfigUpdate);
        }
    }
}
