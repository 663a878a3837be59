/*
 * Contract for the connector's qTest client operations: reading requirement and defect types,
 * writing automation details to a test case, ensuring the automation field exists and fetching a
 * test case's latest approved version.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Qtest.Api;
using UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Qtest.Connector.Services;

public interface IQtestClientFacade
{
    Task<QtestFieldTypesDto> GetRequirementAndDefectTypes(QtestConfiguration configuration, int qTestProjectId);

    Task UpdateAutomationDetailsAsync(QtestConnectionDto connectionDto, int qTestTesCaseId, Guid? automationId, string automationName, string automationProject);

    Task CreateAutomationFieldIfNotPresent(QtestConfiguration configuration, int qTestProjectId);

    Task<TestCaseDto> GetLatestApprovedTestCaseVersion(IQtestApiClient client, int qTestProjectId, int qTestTestCaseId);
}
