/*
 * Saves and reloads a project's Xray Server connection settings on top of the shared configuration
 * base. On load it fills the connector's form fields from a stored entity and decrypts the
 * password. On save it encrypts any newly supplied password before the entity is written. The
 * class carries a UnitOfWork attribute with the arguments true and null.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.JiraServer.Connector.Services.Impl;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.XRay.Connector.Domain;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Enums;
using UiPath.TestManagementHub.XRay.Connector.Persistence;
using UiPath.TestManagementHub.XRay.Connector.Services;
using UiPath.TestManagementHub.XRay.Connector.Services.Impl;
using UiPath.TestManagementHub.XRay.Connector.XRayApi;

namespace UiPath.TestManagementHub.XrayServer.Connector.Services.Impl
{
    [UnitOfWork(true, null)]
    public class XrayServerConfigurationService : XRayConfigurationServiceBase, IXrayServerConfigurationService
    {
        public XrayServerConfigurationService(IDbContextProvider<XRayConnectorDbContext> dbContextProvider, IServiceUtilities<XrayServerConfigurationService> serviceUtilities, JiraServerApiClientFactory factory, IDataProtectionService dataProtectionService, XrayServerConnectorFactory xrayServerConnectorFactory, IXRayApiClient xRayApiClient)
            : base(dbContextProvider, serviceUtilities, factory, dataProtectionService, xrayServerConnectorFactory, xRayApiClient)
        {
        }

        protected override async Task<IEnumerable<FormFieldDto>> ConvertEntityToFormFieldsAsync(XRayConnectionEntity entity)
        {
            // The server connector's GetFormFields builds a new dictionary on each call, so the
            // values set below do not leak into other callers' forms.
            IReadOnlyDictionary<string, FormFieldDto> fields = _xRayConnectorFactory.Get().GetFormFields();

            // The legacy flag is true only when the entity's EncryptionType is Legacy, so
            // passwords stored under either encryption type are decrypted through this one call
            // with the same purpose string.
            string password = await _dataProtectionService.UnprotectLegacyAsync("xray protection purpose", entity.Password, entity.EncryptionType == EncryptionType.Legacy);

            // These keys must match the ones in XrayServerConnector.GetFormFields; a missing key
            // makes the indexer throw KeyNotFoundException.
            fields["serverUrl"].SetValue(entity.ServerUrl);
            fields["webUrl"].SetValue(entity.WebUrl);
            fields["username"].SetValue(entity.Username);
            fields["password"].SetValue(password);
            fields["projectKey"].SetValue(entity.ProjectKey);
            // The stored Token is shown in the apiKey field.
            fields["apiKey"].SetValue(entity.Token);

            return fields.Values;
        }

        protected override async Task OnBeforeSaveAsync(XRayConnectionEntity entity, CreateOrUpdateXRayConfiguration configuration)
        {
            // If the incoming password is exactly "***", entity.Password is left untouched and the
            // stored ciphertext survives the update. Any other value, including an empty string,
            // is encrypted and replaces it.
            if (configuration.Password != "***")
            {
                entity.Password = await _dataProtectionService.ProtectAsync(configuration.Password);
            }
        }
    }
}
