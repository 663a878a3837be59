/*
 * Wraps qTest API calls for the connector, building a fresh client from the factory on each public
 * call except GetLatestApprovedTestCaseVersion, which takes one as a parameter. The shared piece
 * is the "UiPath Automation" test-case field. FindAutomationField looks it up by label,
 * CreateAutomationFieldIfNotPresent adds it as a text box when it is missing, and
 * UpdateAutomationDetailsAsync writes a status text into it for one test case. Requirement and
 * defect type lists are fetched concurrently and mapped to connector DTOs.
 */
using System.Text;
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Qtest.Api;
using UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;
using QtestFieldTypeDto = UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs.QtestFieldTypeDto;

namespace UiPath.TestManagementHub.Qtest.Connector.Services.Impl;

public class QtestClientFacade : IQtestClientFacade
{
    private readonly ILogger<QtestClientFacade> _logger;
    private readonly IMapper _mapper;
    protected readonly IQtestApiClientFactory _clientFactory;

    public QtestClientFacade(ILogger<QtestClientFacade> logger, IMapper mapper, IQtestApiClientFactory clientFactory)
    {
        _logger = logger;
        _mapper = mapper;
        _clientFactory = clientFactory;

    }

    public async Task<QtestFieldTypesDto> GetRequirementAndDefectTypes(QtestConfiguration configuration, int qTestProjectId)
    {
        var client = _clientFactory.CreateClient(configuration);
        // Both requests are started before either is awaited, so they run concurrently; after
        // WhenAll the awaits below only unwrap finished results, and a failure in either surfaces
        // from WhenAll.
        var requirementTypes = client.GetTypeAllowedValuesAsync(qTestProjectId, "requirements");
        var defectTypes = client.GetTypeAllowedValuesAsync(qTestProjectId, "defects");

        await Task.WhenAll(requirementTypes, defectTypes);

        return new QtestFieldTypesDto()
        {
            Requirements = _mapper.Map<IEnumerable<QtestFieldTypeDto>>(
               await requirementTypes),
            Defects =
           _mapper.Map<IEnumerable<QtestFieldTypeDto>>(
               await defectTypes)
        };
    }

    public async Task UpdateAutomationDetailsAsync(QtestConnectionDto connectionDto, int qTestTesCaseId, Guid? automationId, string? automationName, string? automationProject)
    {
        // The connection DTO is mapped to a QtestConfiguration here, while the other methods
        // receive one ready-made.
        var client = _clientFactory.CreateClient(_mapper.Map<QtestConfiguration>(connectionDto));
        int qTestProjectId = connectionDto.ProjectId;
        var automationField = await FindAutomationField(client, qTestProjectId);
        // A missing field is only logged; the method returns normally and the test case is left
        // unchanged.
        if (automationField == null)
        {
            _logger.LogError($"UiPath Automation field is not present in qTest. url = {connectionDto.ServerUrl}, projectId = {qTestProjectId}, ");
            return;
        }
        var automationData = "No automation assigned. Learn more about how to assign automation with UiPath Studio.";
        // Only automationId decides which text is written, so a null id writes the "not assigned"
        // text over any earlier description; a null project or name prints as an empty value after
        // its label.
        if (automationId.HasValue)
        {
            var sb = new StringBuilder();
            sb.AppendLine("Automation has been assigned. Open UiPath Studio to update.");
            sb.AppendLine($"Project: {automationProject}");
            sb.AppendLine($"Test Case: {automationName}");

            automationData = sb.ToString();
        }

        // The update carries only the automation property, identified by the found field's id.
        var qTest_TestCase = new TestCaseDto()
        {
            Id = qTestTesCaseId,
            Properties = new List<PropertyDto>()
                {
                    new PropertyDto()
                    {
                        FieldId = automationField.Id,
                        FieldValue = automationData
                    }
                }
        };
        await client.UpdateTestCase(qTestProjectId, qTest_TestCase);
    }

    public async Task CreateAutomationFieldIfNotPresent(QtestConfiguration configuration, int qTestProjectId)
    {
        var client = _clientFactory.CreateClient(configuration);

        var automationField = await FindAutomationField(client, qTestProjectId);

        // Creation happens only when the lookup by label finds nothing, so repeated calls add no
        // second field once it exists.
        if (automationField is null)
        {
            var fieldDto = new FieldRequestDto
            {
                DataType = (int)DataType.TextBox,
                Label = "UiPath Automation"
            };
            await client.CreateField(qTestProjectId, "test-cases", fieldDto);
        }
    }

    private async Task<FieldDto> FindAutomationField(IQtestApiClient client, int qTestProjectId)
    {
        var fields = await client.GetProjectFields(qTestProjectId, "test-cases");
        // The label match is exact and case-sensitive; the first match is returned, or null when
        // none exists, which callers test for.
        var field = fields.FirstOrDefault(x => x.Label == "UiPath Automation");
        return field;
    }

    public async Task<TestCaseDto?> GetLatestApprovedTestCaseVersion(IQtestApiClient client, int qTestProjectId, int qTestTestCaseId)
    {
        var versions = await client.GetTestCaseVersions(qTestProjectId, qTestTestCaseId);
        // Versions are ordered by TestCaseVersionId, highest first, and the first whose Version
        // passes IsWholeNumber is returned; null when the list is empty or none passes.
        return versions.OrderByDescending(x => x.TestCaseVersionId).FirstOrDefault(x => x.Version.IsWholeNumber());
    }
}
