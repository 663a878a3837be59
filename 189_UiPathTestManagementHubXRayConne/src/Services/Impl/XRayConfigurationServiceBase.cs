/*
 * Holds the shared read, create/update and delete logic for an XRay connector's stored connection
 * settings. Edition-specific work is left to subclasses through OnBeforeSaveAsync and
 * ConvertEntityToFormFieldsAsync. Every public method loads the connection row by connector id and
 * throws a not-found error if it is missing. Writes run inside a transaction unit of work in a
 * fixed order: change and save the entity, do the outside work, then complete the transaction. The
 * outside work is the connection checks and a capability message on the service bus. That
 * message's update mode depends on whether the entity still has a server URL, which is how a
 * delete is distinguished from a create or update.
 */
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.WebApiCommon.Service;
using System;
using System.Collections.Generic;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using AutoMapper;
using System.Net.Http;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.XRay.Connector.Domain;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;
using UiPath.TestManagementHub.XRay.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Enums;
using UiPath.TestManagementHub.XRay.Connector.Persistence;
using UiPath.TestManagementHub.XRay.Connector.XRayApi;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.XRay.Connector.Services.Impl;

public abstract class XRayConfigurationServiceBase : IXRayConfigurationService
{
    private readonly IDbContextProvider<XRayConnectorDbContext> _dbContextProvider;
    private readonly IServiceUtilities _serviceUtilities;
    private readonly IJiraApiClientFactory _factory;
    protected readonly IDataProtectionService _dataProtectionService;
    protected readonly IXRayConnectorFactory _xRayConnectorFactory;
    /// <summary>
    /// These three protected dependencies are exposed to subclasses, which implement the two
    /// abstract hooks.
    /// </summary>
    protected readonly IXRayApiClient _xRayApiClient;

    protected XRayConfigurationServiceBase(
        IDbContextProvider<XRayConnectorDbContext> dbContextProvider,
        IServiceUtilities serviceUtilities,
        IJiraApiClientFactory factory,
        IDataProtectionService dataProtectionService,
        IXRayConnectorFactory xRayConnectorFactory,
        IXRayApiClient xRayApiClient)
    {
        _dbContextProvider = dbContextProvider ?? throw new ArgumentNullException(nameof(dbContextProvider));
        _serviceUtilities = serviceUtilities ?? throw new ArgumentNullException(nameof(serviceUtilities));
        _factory = factory ?? throw new ArgumentNullException(nameof(factory));
        _dataProtectionService = dataProtectionService ?? throw new ArgumentNullException(nameof(dataProtectionService));
        _xRayConnectorFactory = xRayConnectorFactory ?? throw new ArgumentNullException(nameof(xRayConnectorFactory));
        _xRayApiClient = xRayApiClient ?? throw new ArgumentNullException(nameof(xRayApiClient));
    }

    public async Task DeleteConfigurationAsync(Guid connectorId)
    {
        using var uow = _serviceUtilities.CreateTransactionUow(_dbContextProvider);

        var entity = await GetConnectionByConnectorIdAsync(connectorId);

        // Deleting keeps the row and its Id but blanks every connection field. The empty ServerUrl
        // is what makes UpdateConnectorConfigurationAsync send UpdateMode.Delete.
        entity.ServerUrl = string.Empty;
        entity.WebUrl = string.Empty;
        entity.Username = string.Empty;
        entity.Password = string.Empty;
        entity.CloudApiToken = string.Empty;
        entity.ClientId = string.Empty;
        entity.ClientSecret = string.Empty;
        entity.ProjectKey = string.Empty;
        entity.Token = string.Empty;

        // The changes are saved first but committed only by CompleteAsync. If sending the message
        // throws, CompleteAsync is never reached. Guid.Empty is used as the correlation id because
        // a delete has no caller-supplied one.
        await uow.SaveChangesAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
        await UpdateConnectorConfigurationAsync(entity, Guid.Empty);
        await uow.CompleteAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
    }

    public async Task<IEnumerable<FormFieldDto>> GetConfigurationAsync(Guid connectorId)
    {
        var entity = await GetConnectionByConnectorIdAsync(connectorId);
        return await ConvertEntityToFormFieldsAsync(entity);
    }

    public async Task<IEnumerable<FormFieldDto>> CreateOrUpdateConfigurationAsync(
        Guid connectorId,
        CreateOrUpdateXRayConfiguration configuration)
    {
        // The transaction spans the save and the connection check; if the check throws,
        // CompleteAsync is never reached and no capability message is sent.
        using var uow = _serviceUtilities.CreateTransactionUow(_dbContextProvider);
        var entity = await GetConnectionByConnectorIdAsync(connectorId);

        // The request is mapped onto the tracked entity. EncryptionType.Key is set here, the same
        // value the migration service writes after re-encrypting.
        _serviceUtilities.Mapper.Map(configuration, entity);
        entity.EncryptionType = EncryptionType.Key;
        // An existing token is kept, and a new GUID string is generated only when the token is
        // null or empty. For example, a stored "abc" stays "abc", while an empty token becomes a
        // fresh GUID.
        entity.Token = string.IsNullOrEmpty(entity.Token) ? Guid.NewGuid().ToString() : entity.Token;

        // The subclass hook runs after mapping but before the save, so anything it changes on the
        // entity is persisted and used by the checks below.
        await OnBeforeSaveAsync(entity, configuration);

        await uow.SaveChangesAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);

        // The Jira settings are mapped from the saved entity, not from the request, so hook
        // changes apply to the connection check.
        var jiraConfiguration = _serviceUtilities.Mapper.Map<JiraConfiguration>(entity);

        try
        {
            var jiraApiClient = _factory.CreateJiraApiClient(jiraConfiguration);
            // The Jira project lookup runs before the XRay credential validation. Exceptions other
            // than the two caught below propagate unchanged and still leave the transaction
            // incomplete.
            await jiraApiClient.GetProjectByPrefixAsync(configuration.ProjectKey);
            await _xRayApiClient.ValidateConnectionAsync(_serviceUtilities.Mapper.Map<XRayConnectionDto>(entity));
        }
        catch (HttpClientApiException ex)
        {
            // An HTTP API failure is rewrapped as a configuration error that carries the API's own
            // message.
            throw new ConnectorConfigurationException(ApplicationErrorCode.ConnectorConfigurationForCommonError, ex.Message, ex);
        }
        catch (JsonReaderException ex)
        {
            // A response that cannot be read as JSON is reported with the incorrect-server-URL
            // validation code instead of the parser message.
            throw new ConnectorConfigurationException(ApplicationErrorCode.ConnectorConfigurationForCommonError, ErrorCodes.Validation_JiraApi_Incorrect_ServerUrl, ex);
        }

        // The capability message is sent before the commit, so its delivery does not depend on
        // CompleteAsync succeeding.
        await UpdateConnectorConfigurationAsync(entity, configuration.CorrelationId);
        await uow.CompleteAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
        return await ConvertEntityToFormFieldsAsync(entity);
    }

    protected abstract Task OnBeforeSaveAsync(XRayConnectionEntity entity, CreateOrUpdateXRayConfiguration configuration);

    private async Task<XRayConnectionEntity> GetConnectionByConnectorIdAsync(Guid connectorId)
    {
        // Connections are looked up by the connector id itself, so the entity Id later sent in the
        // capability message equals connectorId.
        var entity = await _dbContextProvider.GetDbContext().Connections.FindByIdAsync(connectorId, _serviceUtilities.OperationContextAccessor.CancellationToken);

        if (entity == null)
        {
            throw new CustomNotFoundException(
                ErrorCodes.NotFound_ConnectorConnection,
                new KeyValuePair<string, object>("id", connectorId));
        }

        return entity;
    }

    protected abstract Task<IEnumerable<FormFieldDto>> ConvertEntityToFormFieldsAsync(XRayConnectionEntity entity);

    private async Task UpdateConnectorConfigurationAsync(XRayConnectionEntity entity, Guid correlationId)
    {
        //Send Orchestration capabilities to async message handler
        var capabilities = _xRayConnectorFactory.Get().GetDefaultCapabilities();
        // The capabilities sent are always the connector's defaults; no entity value affects them.
        var connectorConfigUpdate = _serviceUtilities.Mapper.Map<UpdateConnectorCapabilities>(capabilities);
        connectorConfigUpdate.Id = entity.Id;
        connectorConfigUpdate.CorrelationId = correlationId;
        // An empty or null ServerUrl selects Delete. Any other value selects CreateOrUpdate, so a
        // valid create or update, which always has a ServerUrl, never triggers a delete.
        connectorConfigUpdate.UpdateMode = string.IsNullOrEmpty(entity.ServerUrl) ? UpdateMode.Delete : UpdateMode.CreateOrUpdate;
        await _serviceUtilities.ServiceBus.Send(connectorConfigUpdate);
    }

}
