/*
 * Reads, updates and deletes a webhook connection's configuration by connector id, exchanging it
 * as form fields, and decrypts stored secrets. Update takes the JSON-mapped command and returns
 * the resulting fields.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.Commands;

namespace UiPath.TestManagementHub.WebHook.Connector.Services;

public interface IWebHookConfigurationService
{
    Task<string> DecryptSecretAsync(string encryptedPat);
    Task DeleteConfigurationAsync(Guid connectorId);
    Task<IEnumerable<FormFieldDto>> GetConfigurationAsync(Guid connectorId);
    Task<IEnumerable<FormFieldDto>> UpdateConfigurationAsync(UpdateWebHookConfiguration configuration);
}
