/*
 * Manages a connector's stored Azure DevOps connection settings: it returns them as form fields,
 * updates them after checking them against the live project, and blanks them on delete. The read,
 * update and delete methods load the connection entity by connector id and throw a not-found error
 * when it is absent. Updates and deletes run in a transactional unit of work. Changes are saved
 * first, then a capability message goes out on the service bus, and only then is the transaction
 * completed. The personal access token is stored protected and unprotected only to ping the
 * project or to fill the returned fields.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using UiPath.Scheduler.Core.Transactions;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.TestManagementHub.AzureDevOps.Api;
using UiPath.TestManagementHub.AzureDevOps.Connector.Domain;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;
using UiPath.TestManagementHub.AzureDevOps.Connector.Persistence;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Services.Impl;

[UnitOfWork(UseTransaction = true)]
public class AzureDevOpsConfigurationService : IAzureDevOpsConfigurationService
{
    private readonly IDbContextProvider<AzureDevOpsConnectorDbContext> _dbContextProvider;
    /// <summary>
    /// Supplies the logger, mapper, cancellation token, service bus and unit-of-work factory that
    /// every method here relies on.
    /// </summary>
    private readonly IServiceUtilities<AzureDevOpsConfigurationService> _serviceUtilities;
    /// <summary>
    /// Protects the personal access token before it is stored and unprotects it when it is read
    /// back.
    /// </summary>
    private readonly IDataProtectionService _dataProtectionService;
    private readonly IAzureDevOpsApiClientFactory _clientFactory;

    public AzureDevOpsConfigurationService(
        IDbContextProvider<AzureDevOpsConnectorDbContext> dbContextProvider,
        IServiceUtilities<AzureDevOpsConfigurationService> serviceUtilities,
        IDataProtectionService dataProtectionService,
        IAzureDevOpsApiClientFactory clientFactory)
    {
        // Each dependency is checked here, so the service fails at construction rather than on
        // first use.
        _dbContextProvider = dbContextProvider ?? throw new ArgumentNullException(nameof(dbContextProvider));
        _serviceUtilities = serviceUtilities ?? throw new ArgumentNullException(nameof(serviceUtilities));
        _dataProtectionService = dataProtectionService ?? throw new ArgumentNullException(nameof(dataProtectionService));
        _clientFactory = clientFactory ?? throw new ArgumentNullException(nameof(clientFactory));
    }

    /// <summary>
    /// Deletes the AzureDevOps configuration.
    /// </summary>
    /// <param name="connectorId">The connector identifier.</param>
    public async Task DeleteConfigurationAsync(Guid connectorId)
    {
        _serviceUtilities.Logger.LogInformation($"{nameof(DeleteConfigurationAsync)} {connectorId}");
        using IUnitOfWork uow = _serviceUtilities.CreateTransactionUow(_dbContextProvider);

        // A missing connection becomes a not-found error carrying the id, before anything is
        // changed.
        AzureDevOpsConnectionEntity entity = await GetConnectionByConnectorIdAsync(connectorId);
        if (entity == null)
        {
            throw new CustomNotFoundException(
                ErrorCodes.NotFound_ConnectorConnection,
                new KeyValuePair<string, object>("id", connectorId));
        }

        // The row is kept and its settings are blanked. The empty ServerUrl later selects
        // UpdateMode.Delete, and DefectType "None" turns defect sync off in the capability
        // message.
        entity.ServerUrl = string.Empty;
        entity.PersonalAccessToken = string.Empty;
        entity.ProjectName = string.Empty;
        entity.DefectType = "None";
        // Clearing Token means the next update generates a new one.
        entity.Token = string.Empty;

        // The blanked values are saved before the message is sent, and Guid.Empty is passed
        // because a delete has no correlation id.
        await uow.SaveChangesAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
        await UpdateConnectorConfigurationAsync(entity, Guid.Empty);
        await uow.CompleteAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
    }

    /// <summary>
    /// Gets all the configurations for the specified connector id.
    /// </summary>
    /// <param name="connectorId">The connector identifier.</param>
    /// <returns>A collection of <see cref="FormFieldDto"/> object.</returns>
    public async Task<IEnumerable<FormFieldDto>> GetConfigurationAsync(Guid connectorId)
    {
        _serviceUtilities.Logger.LogInformation($"{nameof(GetConfigurationAsync)} {connectorId}");

        AzureDevOpsConnectionEntity entity = await GetConnectionByConnectorIdAsync(connectorId) ?? throw new CustomNotFoundException(
            ErrorCodes.NotFound_ConnectorConnection,
            new KeyValuePair<string, object>("id", connectorId));

        // The token is returned in plaintext inside the form fields.
        var pat = await DecryptPatAsync(entity.PersonalAccessToken);
        return ConvertEntityToFormFields(entity, pat);
    }

    /// <summary>
    /// Updates the configuration.
    /// </summary>
    /// <param name="connectorId">The connector identifier.</param>
    /// <param name="configuration">The configuration.</param>
    /// <returns>A Task.</returns>
    public async Task<IEnumerable<FormFieldDto>> UpdateConfigurationAsync(Guid connectorId, UpdateAzureDevOpsConfiguration configuration)
    {
        _serviceUtilities.Logger.LogInformation($"{nameof(UpdateConfigurationAsync)} {connectorId}:{configuration}");
        using IUnitOfWork uow = _serviceUtilities.CreateTransactionUow(_dbContextProvider);

        AzureDevOpsConnectionEntity entity = await GetConnectionByConnectorIdAsync(connectorId) ?? throw new CustomNotFoundException(
            ErrorCodes.NotFound_ConnectorConnection,
            new KeyValuePair<string, object>("id", connectorId));

        // "***" is the masked value a client sends back unchanged, so the stored protected token
        // is kept. Any other value is protected as a new plaintext token.
        var protectedPat = configuration.PersonalAccessToken == "***" ? entity.PersonalAccessToken : await _dataProtectionService.ProtectAsync(configuration.PersonalAccessToken);
        // The mapping copies the command onto the entity, and the next line then replaces whatever
        // it put in PersonalAccessToken with the protected value.
        _serviceUtilities.Mapper.Map(configuration, entity);
        entity.PersonalAccessToken = protectedPat;
        // The token is generated once and kept across later updates.
        entity.Token = string.IsNullOrEmpty(entity.Token) ? Guid.NewGuid().ToString() : entity.Token;

        // Changes are saved before the project is pinged, but the transaction is committed only by
        // CompleteAsync below, so a failed ping throws before the commit and the capability message.
        await uow.SaveChangesAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);

        // The token is unprotected again, so the "***" case also recovers the stored plaintext for
        // the ping and the returned fields.
        var pat = await DecryptPatAsync(entity.PersonalAccessToken);
        // A failed ping throws a ConnectorConfigurationException.
        await PingProjectAsync(entity.ServerUrl, entity.ProjectName, pat);
        // The command's correlation id goes with the capability message.
        await UpdateConnectorConfigurationAsync(entity, configuration.CorrelationId);

        await uow.CompleteAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);

        return ConvertEntityToFormFields(entity, pat);
    }

    /// <summary>
    /// Pings the project.
    /// </summary>
    /// <param name="url">The server url.</param>
    /// <param name="project">The project name.</param>
    /// <param name="pat">The plaintext Personal Access Token.</param>
    private async Task PingProjectAsync(string url, string project, string pat)
    {
        // A client is built for each ping from the given url, project and plaintext token.
        IAzureDevOpsApiClient azureDevOpsApiClient = _clientFactory.CreateAzureDevOpsApiClient(url, project, pat);

        try
        {
            await azureDevOpsApiClient.PingProjectAsync();
        }
        catch (UriFormatException ex)
        {
            // An unparsable server url is reported as malformed.
            throw new ConnectorConfigurationException(
                ApplicationErrorCode.ConnectorConfigurationException,
                ErrorCodes.Validation_ServerUrl_Malformed,
                innerException: ex);
        }
        catch (HttpClientApiException ex) when (ex.HasInvalidPersonalAccessTokenStatusCode())
        {
            // This filter comes before the NotFound filter and the unfiltered catch, so a status
            // that marks a bad token is reported as a token error.
            throw new ConnectorConfigurationException(
                ApplicationErrorCode.ConnectorConfigurationException,
                ErrorCodes.Validation_AzureDevOpsConnector_Invalid_PersonalAccessToken,
                innerException: ex);
        }
        catch (HttpClientApiException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
        {
            // A 404 means the project name or the server url is wrong.
            throw new ConnectorConfigurationException(
                ApplicationErrorCode.ConnectorConfigurationException,
                ErrorCodes.Validation_AzureDevOpsConnector_Project_Or_ServerUrl_Wrong,
                innerException: ex);
        }
        catch (JsonReaderException ex) // deserialization exception
        {
            // A response body that fails JSON parsing is reported the same way as a 404.
            throw new ConnectorConfigurationException(
                ApplicationErrorCode.ConnectorConfigurationException,
                ErrorCodes.Validation_AzureDevOpsConnector_Project_Or_ServerUrl_Wrong,
                innerException: ex);
        }
        catch (HttpClientApiException ex)
        {
            // Any other API failure counts as unreachable. This catch matches every
            // HttpClientApiException, so it must stay after the filtered ones.
            throw new ConnectorConfigurationException(
                ApplicationErrorCode.ConnectorConfigurationException,
                ErrorCodes.Validation_AzureDevOpsConnector_Connection_Not_Reachable,
                innerException: ex);
        }
    }

    /// <summary>
    /// Simply decrypts the pat.
    /// </summary>
    /// <param name="encryptedPat">The encrypted pat.</param>
    public async Task<string> DecryptPatAsync(string encryptedPat)
    {
        return await _dataProtectionService.UnprotectAsync(encryptedPat);
    }

    #region private methods

    private IEnumerable<FormFieldDto> ConvertEntityToFormFields(AzureDevOpsConnectionEntity entity, string pat)
    {
        // Each call starts from a fresh set of form fields from the connector definition, keyed by
        // the names used below.
        var formFields = AzureDevOpsConnector.GetFormFields();

        formFields["serverUrl"].SetValue(entity.ServerUrl);
        formFields["personalAccessToken"].SetValue(pat);
        formFields["defectType"].SetValue(entity.DefectType);
        formFields["projectName"].SetValue(entity.ProjectName);
        // The entity's Token is exposed to the client as the apiKey field.
        formFields["apiKey"].SetValue(entity.Token);

        return formFields.Values;
    }

    private async Task<AzureDevOpsConnectionEntity> GetConnectionByConnectorIdAsync(Guid connectorId)
    {
        // The connector id is used as the key of the connection row. Callers treat a null result
        // as not found.
        return await _dbContextProvider.GetDbContext()
            .Connections
            .FindByIdAsync(connectorId, _serviceUtilities.OperationContextAccessor.CancellationToken);
    }

    private async Task UpdateConnectorConfigurationAsync(AzureDevOpsConnectionEntity entity, Guid correlationId)
    {
        // Capabilities start from the connector defaults. Only defect sync is set per connection:
        // "None" gives false and any other DefectType gives true.
        var capabilities = new AzureDevOpsConnector().GetDefaultCapabilities();
        capabilities.SyncDefects = entity.DefectType != "None";

        var connectorConfigUpdate = _serviceUtilities.Mapper.Map<UpdateConnectorCapabilities>(capabilities);
        connectorConfigUpdate.Id = entity.Id;
        connectorConfigUpdate.CorrelationId = correlationId;
        // An empty ServerUrl, as left by a delete, turns the message into a delete. Otherwise it
        // creates or updates.
        connectorConfigUpdate.UpdateMode = string.IsNullOrEmpty(entity.ServerUrl) ? UpdateMode.Delete : UpdateMode.CreateOrUpdate;

        // The message is sent before the caller completes its unit of work.
        await _serviceUtilities.ServiceBus.Send(connectorConfigUpdate);
    }

    #endregion
}
