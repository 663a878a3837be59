using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Jira.Connector.Domain;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Persistence;
using UiPath.TestManagementHub.Jira.Connector.Services.Impl;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.JiraCloudOAuth.Connector.Services.Impl;

/// <summary>
/// The OAuth connection keeps no credential of its own: the form gives the site's web URL, and
/// the authorization gives the user's tokens and the gateway address (ServerUrl). Until then the
/// connection is saved unchecked, and the connector stays removed from the app.
/// </summary>
public class JiraCloudOAuthConfigurationService(IDbContextProvider<JiraConnectorDbContext> dbContextProvider, IServiceUtilities<JiraConfigurationServiceBase> serviceUtilities,
    JiraCloudOAuthApiClientFactory jiraApiClientFactory, IDataProtectionService dataProtectionService, JiraCloudOAuthConnectorFactory jiraConnectorFactory)
    : JiraConfigurationServiceBase(dbContextProvider, serviceUtilities, jiraApiClientFactory, dataProtectionService, jiraConnectorFactory), IJiraCloudOAuthConfigurationService
{
    public async Task AuthorizeConnectorAsync(AuthorizeConnector authorizeConnector)
    {
        using var uow = _serviceUtilities.CreateTransactionUow(_dbContextProvider);

        var entity = await GetJiraConnectionEntityByIdAsync(authorizeConnector.ConnectorId);
        var configuration = _serviceUtilities.Mapper.Map<JiraConfiguration>(entity);
        configuration.OAuthCode = authorizeConnector.AuthSecret;
        var apiClient = (IJiraCloudOAuthApiClient)_jiraApiClientfactory.CreateJiraApiClient(configuration);
        entity.ServerUrl = await apiClient.GetServerUrlAsync();

        await uow.SaveChangesAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
        await UpdateConnectorConfigurationAsync(entity, new CreateOrUpdateJiraConfiguration { CorrelationId = authorizeConnector.CorrelationId });
        await ValidateConnection(entity);

        await uow.CompleteAsync(_serviceUtilities.OperationContextAccessor.CancellationToken);
    }

    /// <summary>
    /// The form has no server URL: the authorized gateway address stays while the web URL does
    /// not change; another site has to be authorized again.
    /// </summary>
    protected override void SafeMap(CreateOrUpdateJiraConfiguration configuration, JiraConnectionEntity entity)
    {
        var serverUrl = entity.WebUrl == configuration.WebUrl ? entity.ServerUrl : string.Empty;
        base.SafeMap(configuration, entity);
        entity.ServerUrl = serverUrl;
    }

    protected override Task ValidateConnection(JiraConnectionEntity entity)
        => string.IsNullOrEmpty(entity.ServerUrl) ? Task.CompletedTask : base.ValidateConnection(entity);

    protected override Task OnBeforeSave(JiraConnectionEntity entity, CreateOrUpdateJiraConfiguration configuration) => Task.CompletedTask;

    protected override Task<IEnumerable<FormFieldDto>> ConvertEntityToFormFields(JiraConnectionEntity entity)
    {
        var fields = _jiraConnectorFactory.Get().GetFormFields();
        fields["webUrl"].SetValue(entity.WebUrl);
        fields["defectType"].SetValue(entity.DefectType);
        fields["projectKey"].SetValue(entity.ProjectKey);
        fields["apiKey"].SetValue(entity.Token);
        return Task.FromResult(fields.Values);
    }
}
