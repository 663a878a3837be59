/*
 * Reads, updates and clears the webhook connection stored for a connector, keeps its secret
 * encrypted at rest, and tells the rest of the system which syncs are enabled. Update and delete
 * each open a transaction unit of work and load the entity through
 * GetConnectionByConnectorIdAsync. They save, then send an UpdateConnectorCapabilities message,
 * and call CompleteAsync last, so any failure before that point leaves the unit of work
 * uncompleted. Updates also ping the payload URL with the decrypted secret before sending that
 * message. Read and update both return WebHookConnector's form fields filled with the entity's
 * values and the plaintext secret.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using AutoMapper;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;
using UiPath.TestManagementHub.WebHook.Connector.Domain;
using UiPath.TestManagementHub.WebHook.Connector.Persistence;

namespace UiPath.TestManagementHub.WebHook.Connector.Services.Impl;

[UnitOfWork]
public class WebHookConfigurationService : IWebHookConfigurationService
{
    private readonly IDbContextProvider<WebHookConnectorDbContext> _dbContextProvider;
    private readonly IServiceUtilities<WebHookConfigurationService> _serviceUtilities;
    private readonly IDataProtectionService _dataProtectionService;
    private readonly IWebHookInvocationService _webHookInvocationService;

    public WebHookConfigurationService(IDbContextProvider<WebHookConnectorDbContext> dbContextProvider, IServiceUtilities<WebHookConfigurationService> serviceUtilities, IDataProtectionService dataProtectionService, IWebHookInvocationService webHookInvocationService)
    {
        _dbContextProvider = dbContextProvider;
        _serviceUtilities = serviceUtilities;
        _dataProtectionService = dataProtectionService;
        _webHookInvocationService = webHookInvocationService;
    }

    public async Task DeleteConfigurationAsync(Guid connectorId)
    {
        // The unit of work spans the save, the capabilities message and CompleteAsync, and `using`
        // disposes it when the method exits, whether or not CompleteAsync was reached.
        using var uow = _serviceUtilities.CreateTransactionUow(_dbContextProvider);
        var entity = await GetConnectionByConnectorIdAsync(connectorId);
        // Blanking the payload URL makes UpdateConnectorConfigurationAsync choose
        // UpdateMode.Delete, and EventTypes.None turns both SyncDefects and SyncExecutions off in
        // that message.
        entity.PayloadUrl = string.Empty;
        entity.Secret = string.Empty;
        entity.EventTypes = EventTypes.None;
        entity.Token = string.Empty;

        await uow.SaveChangesAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
        await UpdateConnectorConfigurationAsync(entity, Guid.Empty);
        await uow.CompleteAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
    }

    public async Task<IEnumerable<FormFieldDto>> GetConfigurationAsync(Guid connectorId)
    {
        _serviceUtilities.Logger.LogInformation($"GetConfigurationAsync {connectorId}");
        var entity = await GetConnectionByConnectorIdAsync(connectorId);

        // The stored secret is ciphertext, so it is unprotected here and the returned secret field
        // carries plaintext.
        var pat = await DecryptSecretAsync(entity.Secret);

        return ConvertEntityToFormFields(entity, pat);
    }

    public async Task<IEnumerable<FormFieldDto>> UpdateConfigurationAsync(UpdateWebHookConfiguration configuration)
    {
        using var uow = _serviceUtilities.CreateTransactionUow(_dbContextProvider);
        var entity = await GetConnectionByConnectorIdAsync(configuration.Id);

        // A secret of exactly "***" keeps the stored, already protected value, while any other
        // value, an empty one included, is protected anew.
        var protectedSecret = configuration.Secret == "***" ? entity.Secret : await _dataProtectionService.ProtectAsync(configuration.Secret);


        _serviceUtilities.Mapper.Map(configuration, entity);
        // Set after Map, so whatever the mapping wrote into Secret is replaced by the protected
        // value.
        entity.Secret = protectedSecret;
        // A token is generated only when the stored one is empty and is kept on later updates. It
        // is returned as the apiKey field.
        entity.Token = string.IsNullOrEmpty(entity.Token) ? Guid.NewGuid().ToString() : entity.Token;

        await uow.SaveChangesAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);

        var connection = _serviceUtilities.Mapper.Map<WebHookConnectionDto>(entity);
        // The DTO gets the plaintext secret, so the ping uses the real value rather than the
        // stored ciphertext.
        connection.Secret = await DecryptSecretAsync(entity.Secret);
        
        // A failed ping throws after SaveChangesAsync but before the capabilities message and
        // CompleteAsync.
        await PingAsync(connection);
        await UpdateConnectorConfigurationAsync(entity, configuration.CorrelationId);

        await uow.CompleteAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);

        return ConvertEntityToFormFields(entity, connection.Secret);
    }

    public async Task<string> DecryptSecretAsync(string encryptedPat)
    {
        return await _dataProtectionService.UnprotectAsync(encryptedPat);
    }

    /// <summary>
    /// GetFormFields builds new field objects on each call, so setting values here touches no other
    /// caller's fields. The values come back in dictionary order, not sorted by DisplayOrder.
    /// Booleans become YesNoChoice, so AllowInsecureSsl true gives Yes.
    /// </summary>
    private IEnumerable<FormFieldDto> ConvertEntityToFormFields(WebHookConnectionEntity entity, string secret)
    {
        var defaultFields = WebHookConnector.GetFormFields();
        defaultFields["payloadUrl"].SetValue(entity.PayloadUrl);
        defaultFields["secret"].SetValue(secret);
        defaultFields["authenticationHeaderType"].SetValue(entity.AuthenticationHeaderType);
        defaultFields["allowInsecureSsl"].SetValue(entity.AllowInsecureSsl ? YesNoChoice.Yes : YesNoChoice.No);
        defaultFields["supportsDefectStats"].SetValue(entity.SupportsDefectStats ? YesNoChoice.Yes : YesNoChoice.No);
        defaultFields["apiKey"].SetValue(entity.Token);

        return defaultFields.Values;
    }

    /// <summary>
    /// With throwOnNotFound false a missing connection yields null; otherwise
    /// CustomNotFoundException carries the id. Every caller here uses the default.
    /// </summary>
    private async Task<WebHookConnectionEntity> GetConnectionByConnectorIdAsync(Guid connectorId,
        bool throwOnNotFound = true)
    {
        var entity = await _dbContextProvider.GetDbContext().Connections.FindByIdAsync(connectorId,
            _serviceUtilities.OperationContextAccessor.CancellationToken);
        if (entity == null & throwOnNotFound)
        {
            throw new CustomNotFoundException(Common.Validators.ErrorCodes.NotFound_ConnectorConnection,
                new KeyValuePair<string, object>("id", connectorId));
        }

        return entity;
    }

    /// <summary>
    /// Starts from the connector's default capabilities and overrides only defect and execution
    /// sync. For example, EventTypes.Defect alone gives SyncDefects true and SyncExecutions false,
    /// while requirements and test cases stay false.
    /// </summary>
    private async Task UpdateConnectorConfigurationAsync(WebHookConnectionEntity entity, Guid correlationId)
    {
        var capabilities = new WebHookConnector().GetDefaultCapabilities();
        capabilities.SyncDefects = entity.EventTypes.HasFlag(EventTypes.Defect);
        capabilities.SyncExecutions = entity.EventTypes.HasFlag(EventTypes.Execution);
        
        var connectorConfigUpdate = _serviceUtilities.Mapper.Map<UpdateConnectorCapabilities>(capabilities);
        connectorConfigUpdate.Id = entity.Id;
        connectorConfigUpdate.CorrelationId = correlationId;
        // An empty payload URL removes the connector's configuration; otherwise it is created or updated.
        connectorConfigUpdate.UpdateMode = string.IsNullOrEmpty(entity.PayloadUrl) ? UpdateMode.Delete : UpdateMode.CreateOrUpdate;

        await _serviceUtilities.ServiceBus.Send(connectorConfigUpdate);
    }

    /// <summary>
    /// Failures map to ConnectorConfigurationException with MalformedResponse: unreadable JSON or
    /// HTTP 404 means a wrong payload URL, a bad URI means malformed, 401 means unauthorized, and
    /// any other status means unreachable. Other exception types pass through unchanged.
    /// </summary>
    private async Task PingAsync(WebHookConnectionDto connection)
    {
        try
        {
            var ev = new PingEventDto();
            await _webHookInvocationService.InvokeWebHookAsync(connection, ev);
        }
        catch (JsonReaderException jEx)
        {
            throw new ConnectorConfigurationException(ApplicationErrorCode.MalformedResponse,
                Common.Validators.ErrorCodes.Validation_WebHook_PayloadUrl_Wrong, jEx);
        }
        catch (UriFormatException uriExc)
        {
            throw new ConnectorConfigurationException(ApplicationErrorCode.MalformedResponse,
                Common.Validators.ErrorCodes.Validation_PayloadUrl_Malformed, uriExc);
        }
        catch (HttpClientApiException apiException)
        {
            switch (apiException.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    throw new ConnectorConfigurationException(ApplicationErrorCode.MalformedResponse,
                        Common.Validators.ErrorCodes.Validation_WebHook_Unauthorized, apiException);
                case HttpStatusCode.NotFound:
                    throw new ConnectorConfigurationException(ApplicationErrorCode.MalformedResponse,
                        Common.Validators.ErrorCodes.Validation_WebHook_PayloadUrl_Wrong, apiException);
                default:
                    throw new ConnectorConfigurationException(ApplicationErrorCode.MalformedResponse,
                        Common.Validators.ErrorCodes.Validation_WebHook_Connection_Not_Reachable, apiException);
            }
        }
    }
}
