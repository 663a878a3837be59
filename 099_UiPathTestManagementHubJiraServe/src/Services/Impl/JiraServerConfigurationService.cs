/*
 * Adds Jira Server rules to the shared Jira configuration service: how a submitted password is
 * stored and how a saved connection becomes configuration form fields. Saving encrypts a new
 * password. Reading decrypts it and fills each field of the connector's form definition with the
 * entity's values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Jira.Connector.Domain;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Enums;
using UiPath.TestManagementHub.Jira.Connector.Persistence;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.Jira.Connector.Services.Impl;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;

namespace UiPath.TestManagementHub.JiraServer.Connector.Services.Impl;

public class JiraServerConfigurationService(IDbContextProvider<JiraConnectorDbContext> dbContextProvider, IServiceUtilities<JiraConfigurationServiceBase> serviceUtilities, JiraServerApiClientFactory jiraApiClientFactory, IDataProtectionService dataProtectionService, JiraServerConnectorFactory jiraConnectorFactory) : JiraConfigurationServiceBase(dbContextProvider, serviceUtilities, jiraApiClientFactory, dataProtectionService, jiraConnectorFactory), IJiraServerConfigurationService {
    protected override async Task OnBeforeSave(JiraConnectionEntity entity, CreateOrUpdateJiraConfiguration configuration) {
        // "***" is taken to mean the password is unchanged, so the stored encrypted value is kept;
        // any other value, including an empty one, is encrypted and replaces it.
        if (configuration.Password != "***") {
            entity.Password = await _dataProtectionService.ProtectAsync(configuration.Password);
        }
    }

    protected override async Task<IEnumerable<FormFieldDto>> ConvertEntityToFormFields(JiraConnectionEntity entity) {
        // A fresh dictionary from the shared connector, keyed by the names used below; a key
        // missing from it would throw KeyNotFoundException.
        var fields = _jiraConnectorFactory.Get().GetFormFields();

        // Entities saved with the legacy encryption type take the legacy decryption path under the
        // "jira protection purpose".
        var password = await _dataProtectionService.UnprotectLegacyAsync("jira protection purpose", entity.Password, entity.EncryptionType == EncryptionType.Legacy);
        fields["password"].SetValue(password);
        fields["serverUrl"].SetValue(entity.ServerUrl);
        fields["webUrl"].SetValue(entity.WebUrl);
        fields["username"].SetValue(entity.Username);
        fields["defectType"].SetValue(entity.DefectType);
        fields["projectKey"].SetValue(entity.ProjectKey);
        // The stored token fills the apiKey field, which the form defines as not enabled.
        fields["apiKey"].SetValue(entity.Token);
        return fields.Values;
    }
}
