/*
 * Keeps the stored qTest connection for a connector: reads it back as form fields, validates and
 * saves new settings, and blanks it on delete. Writes happen inside a transactional unit of work
 * in a fixed order: the entity is saved, an UpdateConnectorCapabilities command is sent on the
 * service bus, then the unit is completed. After a successful save,
 * CreateOrUpdateConfigurationAsync switches the qTest webhooks between test-case and requirement
 * mode and ensures the automation field exists. Errors from qTest are rethrown as
 * ConnectorConfigurationException, with an error code chosen from the HTTP status.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.Transactions;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Qtest.Api;
using UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Domain;
using UiPath.TestManagementHub.Qtest.Connector.Extensions;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Persistence;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.Qtest.Connector.Services.Impl;

public class QtestConfigurationService : IQtestConfigurationService
{
    private readonly IDbContextProvider<QtestConnectorDbContext> _dbContextProvider;
    private readonly IServiceUtilities<QtestConfigurationService> _serviceUtilities;
    private readonly IQtestApiClientFactory _qtestApiClientFactory;
    private readonly IDataProtectionService _dataProtectionService;
    private readonly IQtestWebhookService _qtestWebhookService;
    private readonly IQtestClientFacade _qtestClientFacade;

    public QtestConfigurationService(
        IDbContextProvider<QtestConnectorDbContext> dbContextProvider,
        IServiceUtilities<QtestConfigurationService> serviceUtilities,
        IQtestApiClientFactory qtestApiClientFactory,
        IQtestWebhookService qtestWebhookService,
        IQtestClientFacade qtestClientFacade,
        IDataProtectionService dataProtectionService
    )
    {
        _dbContextProvider = dbContextProvider;
        _serviceUtilities = serviceUtilities;
        _qtestApiClientFactory = qtestApiClientFactory;
        _dataProtectionService = dataProtectionService;
        _qtestWebhookService = qtestWebhookService;
        _qtestClientFacade = qtestClientFacade;
    }

    /// <summary>
    /// The row is kept and its credentials and settings are blanked; the empty ServerUrl later
    /// makes the capability command use Delete mode. No webhook calls are made here. An unknown id
    /// throws not-found.
    /// </summary>
    public async Task DeleteConfigurationAsync(Guid connectorId)
    {
        _serviceUtilities.Logger.LogInformation($"DeleteConfigurationAsync {connectorId}");
        using IUnitOfWork uow = _serviceUtilities.CreateTransactionUow(_dbContextProvider);

        QtestConnectionEntity entity = await GetConnectionEntityByIdAsync(connectorId);

        entity.ProjectId = String.Empty;
        entity.ServerUrl = String.Empty;
        entity.Username = String.Empty;
        entity.Password = String.Empty;
        entity.Token = String.Empty;
        entity.AccessToken = String.Empty;
        entity.RefreshToken = String.Empty;
        entity.RequirementTypes = QtestConnectorConstants.RequirementTypesNone.ToRequirementTypesString();
        entity.DefectType = QtestConnectorConstants.DefectTypeNoneObject.ToDefectTypeString();
        entity.ManageTestCasesInQTest = false;

        // CompleteAsync is reached only if both the save and the command send succeed.
        await uow.SaveChangesAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
        await UpdateConnectorConfigurationAsync(entity, new CreateOrUpdateQtestConfiguration());
        await uow.CompleteAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
    }

    public async Task<IEnumerable<FormFieldDto>> GetConfigurationAsync(Guid connectorId)
    {
        _serviceUtilities.Logger.LogInformation($"GetConfigurationAsync {connectorId}");

        // Read-only: no unit of work is opened, and an unknown id throws not-found.
        var entity = await GetConnectionEntityByIdAsync(connectorId);
        return ConvertEntityToFormFields(entity);
    }

    public async Task<IEnumerable<FormFieldDto>> CreateOrUpdateConfigurationAsync(Guid connectorId, CreateOrUpdateQtestConfiguration configuration)
    {
        using IUnitOfWork uow = _serviceUtilities.CreateTransactionUow(_dbContextProvider);

        var entity = await GetConnectionEntityByIdAsync(connectorId);

        // The stored URL and protected password are captured before SafeMap overwrites the entity,
        // because the password decision below compares against them.
        var storedServerUrl = entity.ServerUrl;
        var storedPassword = entity.Password;

        SafeMap(configuration, entity);

        // The stored protected password is reused only when the input is "***" and the server URL
        // is unchanged under a case-sensitive comparison. Otherwise the given text is protected
        // anew: with a changed URL, even "***" itself is protected and stored.
        var protectedPassword = configuration.Password == "***" && string.Equals(entity.ServerUrl, storedServerUrl, StringComparison.Ordinal)
            ? storedPassword
            : await _dataProtectionService.ProtectAsync(configuration.Password);
        // The token is generated once, on first save, and then kept; it is passed to webhook
        // registration below.
        entity.Token = String.IsNullOrEmpty(entity.Token) ? Guid.NewGuid().ToString() : entity.Token;
        entity.Password = protectedPassword;
        // Old tokens are cleared before validation and replaced below with ones read from the
        // client that passed validation.
        entity.AccessToken = null;
        entity.RefreshToken = null;

        // Validation throws ConnectorConfigurationException before anything is saved, so rejected
        // settings are never persisted.
        var client = await ValidateConnectionAndGetClient(entity);

        entity.AccessToken = await client.GetAccessToken();
        entity.RefreshToken = await client.GetRefreshToken();
        await uow.SaveChangesAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);

        await UpdateConnectorConfigurationAsync(entity, configuration);
        await uow.CompleteAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);

        // These calls run after CompleteAsync, outside the unit of work. Test-case mode swaps the
        // requirements webhook for the test-cases one and ensures the automation field exists.
        // Otherwise, any requirement types select the requirements webhook, and with none both
        // webhooks are removed. ProjectId is stored as a string and converted with ToInt.
        if (entity.ManageTestCasesInQTest)
        {
            await _qtestWebhookService.UnregisterRequirementsWebhookAsync(entity.Id, client);
            await _qtestWebhookService.RegisterTestCasesWebhookAsync(entity.Token, entity.Id, client);
            var qtestConfiguration = _serviceUtilities.Mapper.Map<QtestConfiguration>(entity);
            await _qtestClientFacade.CreateAutomationFieldIfNotPresent(qtestConfiguration, entity.ProjectId.ToInt());
        }
        else if (entity.RequirementTypes.ToRequirementTypesObject().Any())
        {
            await _qtestWebhookService.UnregisterTestCasesWebhookAsync(entity.Id, client);
            await _qtestWebhookService.RegisterRequirementsWebhookAsync(entity.Token, entity.Id, client);
        }
        else
        {
            await _qtestWebhookService.UnregisterRequirementsWebhookAsync(entity.Id, client);
            await _qtestWebhookService.UnregisterTestCasesWebhookAsync(entity.Id, client);
        }

        return ConvertEntityToFormFields(entity);
    }

    /// <summary>
    /// Virtual, so a subclass can change how request values are copied onto the entity.
    /// </summary>
    protected virtual void SafeMap(CreateOrUpdateQtestConfiguration configuration, QtestConnectionEntity entity) => _serviceUtilities.Mapper.Map(configuration, entity);

    public async Task<QtestConnectionEntity?> GetConnectionEntityByIdAsync(Guid id, bool throwErrorIfNotFound = true)
    {
        // With throwErrorIfNotFound set to false, a missing row returns null instead of throwing.
        var entity = await _dbContextProvider.GetDbContext().Connections
            .FindByIdAsync(id, _serviceUtilities.OperationContextAccessor.CancellationToken);
        if (throwErrorIfNotFound && entity is null)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_ConnectorConnection, new KeyValuePair<string, object>("id", id));
        }

        return entity;
    }

    /// <summary>
    /// Fills a fresh form-field set from the entity; the password field receives entity.Password as
    /// stored, and stored defect and requirement strings are turned back into objects.
    /// </summary>
    private IEnumerable<FormFieldDto> ConvertEntityToFormFields(QtestConnectionEntity entity)
    {
        var forms = QtestConnector.GetFormFields();

        forms["projectId"].SetValue(entity.ProjectId);
        forms["serverUrl"].SetValue(entity.ServerUrl);
        forms["username"].SetValue(entity.Username);
        forms["password"].SetValue(entity.Password);
        forms["defectType"].SetValue(entity.DefectType.ToDefectTypeObject());
        forms["requirementType"].SetValue(entity.RequirementTypes.ToRequirementTypesObject());
        forms["manageTestCasesInQtest"].SetValue(entity.ManageTestCasesInQTest ? YesNoChoice.Yes : YesNoChoice.No);

        var dto = forms.Values;
        return dto;
    }

    private Task UpdateConnectorConfigurationAsync(QtestConnectionEntity entity, CreateOrUpdateQtestConfiguration configuration)
    {
        var capabilities = new QtestConnector().GetDefaultCapabilities();
        // Test-case mode turns on test cases and executions and turns off requirements and
        // defects. Otherwise requirements sync, and defects sync unless the defect type is named
        // "None". Example: ManageTestCasesInQTest false with defect type "Bug" gives SyncDefects
        // and SyncRequirements true, and the other two false.
        capabilities.SyncDefects = !entity.ManageTestCasesInQTest && entity.DefectType.ToDefectTypeObject().Name != "None";
        capabilities.SyncRequirements = !entity.ManageTestCasesInQTest;
        capabilities.SyncTestCases = entity.ManageTestCasesInQTest;
        capabilities.SyncExecutions = entity.ManageTestCasesInQTest;

        var commandForProject = _serviceUtilities.Mapper.Map<UpdateConnectorCapabilities>(capabilities);
        commandForProject.Id = entity.Id;
        // The correlation id comes from the request; on delete an empty request object supplies
        // it.
        commandForProject.CorrelationId = configuration.CorrelationId;
        // An empty server URL, as left by DeleteConfigurationAsync, sends Delete so capabilities
        // are cleared rather than merged.
        commandForProject.UpdateMode = String.IsNullOrEmpty(entity.ServerUrl) ? UpdateMode.Delete : UpdateMode.CreateOrUpdate;
        return _serviceUtilities.ServiceBus.Send(commandForProject);
    }

    /// <summary>
    /// Makes two probe calls and returns the client only if both succeed. A 401 maps to wrong
    /// credentials, 403 to the webhook-permission code, 404 to project not found, and any other
    /// status to the exception message. Exceptions other than those caught pass through unchanged.
    /// </summary>
    private async Task<IQtestApiClient> ValidateConnectionAndGetClient(QtestConnectionEntity entity)
    {
        var qtestConfiguration = _serviceUtilities.Mapper.Map<QtestConfiguration>(entity);
        try
        {
            IQtestApiClient client = _qtestApiClientFactory.CreateClient(qtestConfiguration);
            await client.GetProject(entity.ProjectId.ToInt()); // check if project exist with user rights
            await client.GetRegisteredWebhooks();              // check if user can read, create, delete webhooks

            return client;
        }
        catch (HttpClientApiException exception)
        {
            var errorMessage = exception.StatusCode switch
            {

                System.Net.HttpStatusCode.Unauthorized => ErrorCodes.Validation_Qtest_Wrong_Username_Or_Password,
                System.Net.HttpStatusCode.Forbidden => ErrorCodes.Validation_Qtest_ForbiddenOperation_Register_Webhooks,
                System.Net.HttpStatusCode.NotFound => ErrorCodes.ResponseError_Qtest_Project_Not_Found,
                _ => exception.Message
            };
            throw new ConnectorConfigurationException(ApplicationErrorCode.ConnectorConfigurationFailed, errorMessage, exception);
        }
        catch (Exception e) when (e is HttpRequestException or OperationCanceledException
                                   or AggregateException { InnerException: HttpRequestException } // When an error occured on a call with cancellation in the library a < AggregateException > is thrown with inner < HttpRequestException >
                                   or AggregateException { InnerException: OperationCanceledException })
        {
            throw new ConnectorConfigurationException(ApplicationErrorCode.ConnectorConfigurationFailed, ErrorCodes.Validation_Qtest_Connection_Not_Reachable, e);
        }
    }

    public async Task<QtestFieldTypesDto> GetQtestFieldTypes(FetchFieldTypesFromQtest fetchFieldTypes)
    {
        try
        {
            var qtestConfiguration = _serviceUtilities.Mapper.Map<QtestConfiguration>(fetchFieldTypes);
            // "***" means the stored password is used, so the stored entity is loaded without
            // throwing when it is missing, and its mapped configuration replaces the one built
            // from the request.
            if (fetchFieldTypes.Password == "***")
            {
                var entity = await GetConnectionEntityByIdAsync(fetchFieldTypes.ConnectionId, false);
                qtestConfiguration = _serviceUtilities.Mapper.Map<QtestConfiguration>(entity);
                qtestConfiguration.EncryptedPassword = entity.Password;
            }
            else
            {
                // A plain-text password is handed over through PasswordTask, while the stored one
                // goes in EncryptedPassword, already protected.
                qtestConfiguration.PasswordTask = Task.Run(() => fetchFieldTypes.Password);
            }
            return await _qtestClientFacade.GetRequirementAndDefectTypes(qtestConfiguration, fetchFieldTypes.ProjectId.ToInt());
        }
        catch (HttpClientApiException exception)
        {
            // Same status mapping as in validation, except that 403 reports the permission to
            // fetch object types.
            var errorMessage = exception.StatusCode switch
            {
                System.Net.HttpStatusCode.Unauthorized => ErrorCodes.Validation_Qtest_Wrong_Username_Or_Password,
                System.Net.HttpStatusCode.Forbidden => ErrorCodes.Validation_Qtest_ForbiddenOperation_Fetch_Object_Types,
                System.Net.HttpStatusCode.NotFound => ErrorCodes.ResponseError_Qtest_Project_Not_Found,
                _ => exception.Message
            };
            throw new ConnectorConfigurationException(ApplicationErrorCode.ConnectorConfigurationFailed, errorMessage, exception);
        }
        catch (Exception e) when (e is HttpRequestException or OperationCanceledException
                                  or AggregateException { InnerException: HttpRequestException } // When an error occurred on a call with cancellation in the library a < AggregateException > is thrown with inner < HttpRequestException >
                                  or AggregateException { InnerException: OperationCanceledException })
        {
            throw new ConnectorConfigurationException(ApplicationErrorCode.ConnectorConfigurationFailed, ErrorCodes.Validation_Qtest_Connection_Not_Reachable, e);
        }
    }
}
