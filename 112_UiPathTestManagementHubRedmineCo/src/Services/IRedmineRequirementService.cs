/*
 * Stores Redmine issues as connector requirements and links them to TM requirement IDs. It
 * supports lookup by one or many TM requirement IDs, creation from an issue with a connection
 * token, and deletion by ID or by connection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.RedmineApi.Serialization.Get;

namespace UiPath.TestManagementHub.Redmine.Connector.Services;

public interface IRedmineRequirementService
{
    public Task<RedmineRequirementDto?> GetRedmineRequirementByTmRequirementIdAsync(Guid tmRequirementId);

    public Task<IEnumerable<RedmineRequirementDto>> GetRedmineRequirementsByTmRequirementIdsAsync(IEnumerable<Guid> tmRequirementIds);

    public Task<RedmineRequirementDto> UpdateTmRequirementIdAsync(Guid redmineConnectorRequirementId, Guid tmRequirementId);

    public Task<RedmineRequirementDto> CreateRedmineRequirementAsync(string token, RedmineIssue redmineIssue);

    /// <summary>
    /// The polling handler calls this for every fetched issue, including issues it receives twice.
    /// </summary>
    public Task<RedmineRequirementDto> CreateOrUpdateRedmineRequirementAsync(string token, RedmineIssue redmineIssue);

    public Task DeleteRedmineRequirementAsync(Guid id);

    public Task DeleteRedmineRequirementsByConnectionIdAsync(Guid connectionId);
}
