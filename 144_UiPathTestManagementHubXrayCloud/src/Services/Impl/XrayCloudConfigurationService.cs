/*
 * Maps stored Xray Cloud connection entities onto the settings form and stores the two secret
 * fields encrypted through the data protection service. The shared configuration flow comes from
 * XRayConfigurationServiceBase, and this class adds the form-field mapping and a hook that runs
 * before saving. The form layout comes from the connector that XrayCloudConnectorFactory returns,
 * so every key indexed here must exist in XrayCloudConnector.GetFormFields or the lookup throws.
 */
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.XRay.Connector.Domain;
using UiPath.TestManagementHub.XRay.Connector.Persistence;
using UiPath.TestManagementHub.XRay.Connector.Services.Impl;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.JiraCloud.Connector.Services.Impl;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;
using UiPath.TestManagementHub.XRay.Connector.XRayApi;
using UiPath.TestManagementHub.XRay.Connector.Services;
namespace UiPath.TestManagementHub.XrayCloud.Connector.Services.Impl
{
    [UnitOfWork]
    public class XrayCloudConfigurationService : XRayConfigurationServiceBase, IXrayCloudConfigurationService
    {
        public XrayCloudConfigurationService(
            IDbContextProvider<XRayConnectorDbContext> dbContextProvider,
            IServiceUtilities<XrayCloudConfigurationService> serviceUtilities,
            JiraCloudBasicAuthApiClientFactory factory,
            IDataProtectionService dataProtectionService,
            XrayCloudConnectorFactory XrayCloudConnectorFactory,IXRayApiClient xRayApiClient)
            : base(dbContextProvider, serviceUtilities, factory, dataProtectionService, XrayCloudConnectorFactory,xRayApiClient)
        {
        }

        protected override async Task<IEnumerable<FormFieldDto>> ConvertEntityToFormFieldsAsync(XRayConnectionEntity entity)
        {
            // GetFormFields builds a new dictionary on each call, so setting values here leaves
            // other callers' forms untouched.
            var fields = _xRayConnectorFactory.Get().GetFormFields();

            // Both decryptions start before either is awaited, so they run at the same time, and
            // WhenAll waits for both to finish.
            var cloudApiTokenTask = _dataProtectionService.UnprotectAsync(entity.CloudApiToken);
            var clientSecretTask = _dataProtectionService.UnprotectAsync(entity.ClientSecret);

            await Task.WhenAll(cloudApiTokenTask,clientSecretTask);

            fields["serverUrl"].SetValue(entity.ServerUrl);
            fields["webUrl"].SetValue(entity.WebUrl);
            fields["username"].SetValue(entity.Username);
            // The task has already completed, so this await just hands back the decrypted token.
            fields["cloudApiToken"].SetValue(await cloudApiTokenTask);
            fields["clientId"].SetValue(entity.ClientId);
            fields["clientSecret"].SetValue(await clientSecretTask);
            fields["projectKey"].SetValue(entity.ProjectKey);
            // The entity's Token property fills the form's apiKey field.
            fields["apiKey"].SetValue(entity.Token);
            return fields.Values;
        }

        /// <summary>
        /// Encrypts the incoming secrets onto the entity before it is saved.
        /// </summary>
        protected override async Task OnBeforeSaveAsync(XRayConnectionEntity entity, CreateOrUpdateXRayConfiguration configuration)
        {
            // A value of exactly "***" keeps the entity's stored encrypted value. Any other value,
            // the empty string included, is protected and replaces it. For example, "***" keeps
            // the old token, while "abc" stores the protected form of "abc".
            if (configuration.CloudApiToken != "***")
            {
                entity.CloudApiToken = await _dataProtectionService.ProtectAsync(configuration.CloudApiToken);
            }
            if (configuration.ClientSecret != "***")
            {
                entity.ClientSecret = await _dataProtectionService.ProtectAsync(configuration.ClientSecret);
            }
        }
        
    }
}
