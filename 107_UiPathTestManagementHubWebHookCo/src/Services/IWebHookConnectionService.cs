/*
 * Extends the generic connection service, typed to webhook connection DTOs and the create command,
 * and adds token checks. It also finds the defect connections of a test management project and
 * checks defect capability from a token.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;

namespace UiPath.TestManagementHub.WebHook.Connector.Services;

public interface IWebHookConnectionService : IConnectionService<WebHookConnectionDto, CreateWebHookConnection>, ITokenCheckService
{
    Task<IEnumerable<WebHookConnectionDto>> GetDefectConnectionsByTmProjectIdAsync(Guid tmProjectId);

    Task<bool> CheckDefectCapabilityByTokenAsync(string token);
}
