/*
 * Reads, creates or updates, and deletes a connector's Redmine configuration, returning the
 * configuration as form fields, and looks up the stored connection entity by ID.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Redmine.Connector.Domain;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;

namespace UiPath.TestManagementHub.Redmine.Connector.Services;

public interface IRedmineConfigurationService
{
    public Task<IEnumerable<FormFieldDto>> GetConfigurationAsync(Guid connectorId);

    public Task<IEnumerable<FormFieldDto>> CreateOrUpdateConfigurationAsync(Guid connectorId, CreateOrUpdateRedmineConfiguration configuration);

    public Task DeleteConfigurationAsync(Guid connectorId);

    /// <summary>
    /// The flag chooses whether a missing ID throws or the call returns without an entity.
    /// </summary>
    public Task<RedmineConnectionEntity> GetRedmineConnectionEntityByIdAsync(Guid id, bool throwErrorIfNotFound = true);
}
