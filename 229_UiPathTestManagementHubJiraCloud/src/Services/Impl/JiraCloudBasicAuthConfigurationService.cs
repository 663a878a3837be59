/*
 * Stores and reads back basic-auth Jira Cloud connection settings on top of the shared
 * configuration service. Before a save it encrypts the API token. When it builds the settings
 * form, it decrypts the token and copies the stored entity values into the connector's form
 * fields.
 */
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Jira.Connector.Domain;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Enums;
using UiPath.TestManagementHub.Jira.Connector.Persistence;
using UiPath.TestManagementHub.Jira.Connector.Services.Impl;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.JiraCloud.Connector.Services.Impl
{
    public class JiraCloudBasicAuthConfigurationService : JiraConfigurationServiceBase, IJiraCloudBasicAuthConfigurationService
    {
        public JiraCloudBasicAuthConfigurationService(IDbContextProvider<JiraConnectorDbContext> dbContextProvider,
            IServiceUtilities<JiraConfigurationServiceBase> serviceUtilities, JiraCloudBasicAuthApiClientFactory jiraApiClientFactory,
            IDataProtectionService dataProtectionService, JiraCloudBasicAuthConnectorFactory jiraConnectorFactory)
        : base(dbContextProvider, serviceUtilities, jiraApiClientFactory, dataProtectionService, jiraConnectorFactory)
        {
        }

        protected override async Task OnBeforeSave(JiraConnectionEntity entity, CreateOrUpdateJiraConfiguration configuration)
        {
            // A value of exactly '***' is neither encrypted nor stored, so entity.CloudApiToken
            // keeps whatever it already held. Any other value, including an empty one, is
            // encrypted and replaces it.
            if (configuration.CloudApiToken != "***")
            {
                entity.CloudApiToken = await _dataProtectionService.ProtectAsync(configuration.CloudApiToken);
            }
        }

        protected override async Task<IEnumerable<FormFieldDto>> ConvertEntityToFormFields(JiraConnectionEntity entity)
        {
            // Starts from a fresh form on each call. The apiKey field below is filled from
            // entity.Token, not from a property of the same name.
            var fields = _jiraConnectorFactory.Get().GetFormFields();

            // Connections saved with the legacy encryption go through the legacy decryption path; all
            // others use the current one.
            string cloudApiToken = await _dataProtectionService.UnprotectLegacyAsync("jira protection purpose",
                entity.CloudApiToken, entity.EncryptionType == EncryptionType.Legacy);

            fields["cloudApiToken"].SetValue(cloudApiToken);
            fields["serverUrl"].SetValue(entity.ServerUrl);
            fields["webUrl"].SetValue(entity.WebUrl);
            fields["username"].SetValue(entity.Username);
            fields["defectType"].SetValue(entity.DefectType);
            fields["projectKey"].SetValue(entity.ProjectKey);
            fields["apiKey"].SetValue(entity.Token);

            return fields.Values;
        }
    }
}
