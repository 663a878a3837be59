/*
 * Keeps each connector's Redmine connection settings in the database and passes them on to the
 * wider system. Create-or-update and delete both run inside one transactional unit of work: they
 * load the entity, change it, save it, then send an UpdateConnectorCapabilities message on the
 * service bus before completing the unit of work. Create-or-update also checks the connection
 * against the Redmine server through the API client factory and stores the project id it finds.
 * Reads and writes both return the settings as form fields built from the connector's field
 * definitions.
 */
using AutoMapper;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Redmine.Connector.Persistence;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;
using UiPath.TestManagementHub.RedmineApi;
using UiPath.TestManagementHub.RedmineApi.Serialization.Get;
using UiPath.TestManagementHub.WebApiCommon.Service;
using static UiPath.Scheduler.EntityFrameworkCore.Transactions.UnitOfWorkExtensions;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Redmine.Connector.Extensions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;

namespace UiPath.TestManagementHub.Redmine.Connector.Services.Impl
{
    [UnitOfWork]
    public class RedmineConfigurationService : IRedmineConfigurationService
    {
        protected readonly IDbContextProvider<RedmineConnectorDbContext> _dbContextProvider;
        protected readonly IServiceUtilities<RedmineConfigurationService> _serviceUtilities;
        protected readonly IRedmineApiClientFactory _redmineApiClientFactory;
        protected readonly IRedmineConnectorFactory _redmineConnectorFactory;
        private readonly IDataProtectionService _dataProtectionService;

        public RedmineConfigurationService(
            IDbContextProvider<RedmineConnectorDbContext> dbContextProvider,
            IServiceUtilities<RedmineConfigurationService> serviceUtilities,
            IRedmineApiClientFactory redmineApiClientFactory,
            IDataProtectionService dataProtectionService,
            RedmineConnectorFactory redmineConnectorFactory)
        {
            // Every dependency is required; a null one fails at construction instead of on first
            // use.
            _dbContextProvider = dbContextProvider ?? throw new ArgumentNullException(nameof(dbContextProvider));
            _serviceUtilities = serviceUtilities ?? throw new ArgumentNullException(nameof(serviceUtilities));
            _redmineApiClientFactory = redmineApiClientFactory ?? throw new ArgumentNullException(nameof(redmineApiClientFactory));
            _redmineConnectorFactory = redmineConnectorFactory ?? throw new ArgumentNullException(nameof(redmineConnectorFactory));
            _dataProtectionService = dataProtectionService ?? throw new ArgumentNullException(nameof(dataProtectionService));
        }

        public async Task DeleteConfigurationAsync(Guid connectorId)
        {
            // Delete resets the fields rather than removing the row, so the connection entity
            // stays and a later create-or-update finds it by the same id.
            using var uow = _serviceUtilities.CreateTransactionUow(_dbContextProvider);

            var entity = await GetRedmineConnectionEntityByIdAsync(connectorId);

            entity.ProjectIdentifier = string.Empty;
            entity.ServerUrl = string.Empty;
            entity.Username = string.Empty;
            entity.Password = string.Empty;
            entity.Token = string.Empty;
            // 120 is the minimum the validator accepts, so the reset row still holds a valid
            // polling interval.
            entity.PollingInterval = 120;
            entity.RequirementType = RedmineConnectorConstants.RequirementTypesNone.ToRequirementTypesString();
            entity.DefectType = RedmineConnectorConstants.DefectTypeNoneObject.ToDefectTypeString();
            // A null polling timestamp means there is no requirements baseline, the same state
            // create-or-update sets when no requirement type is chosen.
            entity.LastRequirementsPolling = null;

            await uow.SaveChangesAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
            // ServerUrl is now empty, so the message goes out with UpdateMode.Delete; the blank
            // configuration leaves CorrelationId at its default.
            await UpdateConnectorConfigurationAsync(entity, new CreateOrUpdateRedmineConfiguration());
            // Completing only after both the save and the send succeed means an exception in
            // either leaves the unit of work uncompleted.
            await uow.CompleteAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
        }
        public async Task<IEnumerable<FormFieldDto>> GetConfigurationAsync(Guid connectorId)
        {
            // Throws CustomNotFoundException for an unknown id; the password field comes back as
            // the stored protected value, not plain text.
            var entity = await GetRedmineConnectionEntityByIdAsync(connectorId, true);
            return await ConvertEntityToFormFields(entity);
        }

        public async Task<IEnumerable<FormFieldDto>> CreateOrUpdateConfigurationAsync(Guid connectorId, CreateOrUpdateRedmineConfiguration configuration)
        {
            using var uow = _serviceUtilities.CreateTransactionUow(_dbContextProvider);

            // Unknown ids throw here, so this method only updates an existing connection row and
            // never inserts one.
            var entity = await GetRedmineConnectionEntityByIdAsync(connectorId);
            // This happened when configuration modal was opened if a redmine configuration already exists and dangerous because "***" is fixed length (3 chars)
            var protectedPassword = configuration.Password == "***" ? entity.Password : await _dataProtectionService.ProtectAsync(configuration.Password);

            // use safe map to not map/reset certain fields like tokens
            // the code created here is the same just with a custom mapper
            SafeMap(configuration, entity);

            // save a token if on is not available
            entity.Token = string.IsNullOrEmpty(entity.Token) ? Guid.NewGuid().ToString() : entity.Token;
            // The protected value was computed before SafeMap, so the stored password is read
            // before mapping can change it and is reassigned afterwards.
            entity.Password = protectedPassword;

            // if the requirement type(s) are None, we set the polling timestamp to null to stop polling
            if (!configuration.RequirementType.Any(x => x.Id > 0))
            {
                // This also covers an empty list; for example, a single type with Id 0 counts as
                // none and clears the timestamp.
                entity.LastRequirementsPolling = null;
            }

            // if we can poll and no polling has yet occurred set it to now as the baseline
            else if (entity.LastRequirementsPolling == null)
            {
                // An existing timestamp is kept, so saving again does not move the baseline
                // forward.
                entity.LastRequirementsPolling = DateTime.UtcNow;
            }

            // Runs after mapping and before saving, so an unreachable server or a wrong project
            // throws and nothing is saved or sent.
            var projectId = await ValidateConnectionAndGetProjectId(entity);
            entity.ProjectId = projectId;

            await uow.SaveChangesAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
            // Sent after saving so the message reflects the stored entity; because ServerUrl is
            // present here, the mode is CreateOrUpdate.
            await UpdateConnectorConfigurationAsync(entity, configuration);
            await uow.CompleteAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);

            return await ConvertEntityToFormFields(entity);
        }

        /// <summary>
        /// Being virtual, this plain AutoMapper copy can be replaced in a subclass with one that
        /// leaves chosen fields untouched.
        /// </summary>
        protected virtual void SafeMap(CreateOrUpdateRedmineConfiguration configuration, Domain.RedmineConnectionEntity entity)
        {
            _serviceUtilities.Mapper.Map(configuration, entity);
        }

        protected virtual Task<IEnumerable<FormFieldDto>> ConvertEntityToFormFields(Domain.RedmineConnectionEntity entity)
        {
            // Starts from the connector's field definitions and fills in values by key; defect and
            // requirement types are stored as strings and converted back to objects here.
            var fields = RedmineConnector.GetFormFields();
            fields["serverUrl"].SetValue(entity.ServerUrl);
            fields["username"].SetValue(entity.Username);
            fields["password"].SetValue(entity.Password);
            fields["defectType"].SetValue(entity.DefectType.ToDefectTypeObject());
            fields["requirementType"].SetValue(entity.RequirementType.ToRequirementTypesObject());
            fields["projectIdentifier"].SetValue(entity.ProjectIdentifier);
            fields["pollingInterval"].SetValue(entity.PollingInterval);
            return Task.FromResult(fields.Values.ToList().AsEnumerable());
        }

        public async Task<Domain.RedmineConnectionEntity> GetRedmineConnectionEntityByIdAsync(Guid id, bool throwErrorIfNotFound = true)
        {
            var entity = await _dbContextProvider.GetDbContext().Connections.FindByIdAsync(id, _serviceUtilities.OperationContextAccessor.CancellationToken);

            // With throwErrorIfNotFound set to false, a missing id returns null, so callers
            // passing false must check for it.
            if (throwErrorIfNotFound && entity == null)
            {
                throw new CustomNotFoundException(ErrorCodes.NotFound_ConnectorConnection, new KeyValuePair<string, object>("id", id));
            }
            return entity;
        }

        private async Task UpdateConnectorConfigurationAsync(Domain.RedmineConnectionEntity entity, CreateOrUpdateRedmineConfiguration configuration)
        {
            var capabilities = _redmineConnectorFactory.Get().GetDefaultCapabilities();
            // SyncDefects is off only when the stored defect type's name is "None"; any other name
            // turns it on.
            capabilities.SyncDefects = entity.DefectType.ToDefectTypeObject().Name != "None";

            var connectorConfigUpdate = _serviceUtilities.Mapper.Map<UpdateConnectorCapabilities>(capabilities);
            connectorConfigUpdate.Id = entity.Id;
            connectorConfigUpdate.CorrelationId = configuration.CorrelationId;
            // An empty ServerUrl, as left by delete, tells receivers to remove the connector
            // configuration; otherwise they create or update it.
            connectorConfigUpdate.UpdateMode = string.IsNullOrEmpty(entity.ServerUrl)
                    ? UpdateMode.Delete
                    : UpdateMode.CreateOrUpdate;

            //Update connector configuration
            await _serviceUtilities.ServiceBus.Send(connectorConfigUpdate);
        }

        protected virtual async Task<int> ValidateConnectionAndGetProjectId(Domain.RedmineConnectionEntity entity)
        {
            // The entity's settings are mapped into the API client configuration, so the check
            // uses exactly the values just mapped from the request.
            var redmineConfiguration = _serviceUtilities.Mapper.Map<RedmineConfiguration>(entity);
            try
            {
                // A successful lookup of the project by its identifier both shows that the server,
                // credentials and identifier work and yields the numeric project id.
                var currentProject = await _redmineApiClientFactory.CreateRedmineApiClient(redmineConfiguration)
                    .GetRedmineProjectByProjectIdentifierAsync(entity.ProjectIdentifier, false);
                return currentProject.Id;
            }
            catch (HttpClientApiException httpClientApiException)
            {
                // HTTP failures are rethrown as a configuration exception with the validation
                // error code, keeping the original as the inner exception.
                throw new ConnectorConfigurationException(ApplicationErrorCode.Validation_InvalidRequest, httpClientApiException.Message, httpClientApiException);
            }
        }

    }
}
