/*
 * Deletes requirements and supplies the private query, export and reporting helpers used by the
 * rest of the requirement service. Before a requirement is deleted, its test case assignments,
 * labels and custom field values are removed in that order; after deletion a RequirementDeleted
 * event is published carrying the command's correlation id. Filtering builds a project-scoped
 * query and narrows it with optional criteria and sorting. Export pages a filtered query, resolves
 * creator and updater names and flattens custom field values to text. Test execution reporting
 * groups an execution's test case logs by requirement and tallies their outcomes.
 */
using AutoMapper;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Attachment.Abstractions;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class RequirementService : BaseEntityWithIdService<TestManagementDbContext, RequirementEntity, RequirementDto>,
    IRequirementService, ICloneService<CloneRequirement>
{
    protected override async Task OnBeforeDelete(RequirementEntity entity, ICommand command)
    {
        // Collects the assigned test case ids up front so a single unassign command can cover
        // every assignment of this requirement.
        var toBeUnassigned = await GetQueryable<RequirementTestCaseAssignmentEntity>()
            .Where(r => r.RequirementId == entity.Id)
            .Select(elem => elem.TestCaseId).ToArrayAsync(CancellationToken);

        // Reuses the delete command's correlation id so the unassignment can be traced back to
        // this delete.
        var unassignTestCaseFromRequirement = new UnAssignTestCasesFromRequirement
        {
            CorrelationId = command.CorrelationId,
            RequirementId = entity.Id,
            TestCaseIds = toBeUnassigned
        };
        // The cleanup steps are awaited one after another, so labels and custom field values are
        // removed only after unassignment completes.
        await UnassignTestCaseAsync(unassignTestCaseFromRequirement);

        await _objectLabelService.DeleteAllByObjectIdAsync(entity.Id, command.CorrelationId);
        
        await _customFieldValueService.DeleteAllByObjectIdAsync(entity.Id);
    }


    public Task DeleteAsync(DeleteRequirement deleteRequirement)
        => DeleteEntityAsync(deleteRequirement, deleteRequirement.Id, true);

    protected override async Task OnAfterDelete(RequirementEntity entity, ICommand command)
    {
        await PublishFromAsync<RequirementDeleted>(entity, e => e.CorrelationId = command.CorrelationId);
    }

    /// <summary>
    /// Rejects requirements linked to a connector; a null or empty connector id means the
    /// requirement is local and may be changed.
    /// </summary>
    private void ValidateLocalEntity(RequirementEntity entity)
    {
        if (entity.ConnectorRequirementId != null && entity.ConnectorRequirementId.Value != Guid.Empty)
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.CannotUpdateExternalEntity, ErrorCodes.InvalidOperation_TestManagement_External_Entity, new KeyValuePair<string, object>("id", entity.Id));
        }
    }

    /// <summary>
    /// Counts logs per outcome, so logs of Passed, Passed and Failed give Passed 2, Failed 1 and
    /// None 0; any other result value falls into none of the three.
    /// </summary>
    private TestExecutionResult GetExecutionResult(IEnumerable<TestCaseLogDto> testCaseLogs)
    {
        return new TestExecutionResult()
        {
            Passed = testCaseLogs.Count(c => c.Result == Result.Passed),
            Failed = testCaseLogs.Count(c => c.Result == Result.Failed),
            None = testCaseLogs.Count(c => c.Result == Result.None)
        };
    }

    private TestCaseLogWithTestCaseDto GetTestCaseLogWithTestCaseDto(TestCaseEntity testCase, TestCaseLogDto testCaseLog)
    {
        // Maps the log first, then attaches the mapped test case to the result.
        var testCaseLogWithTestCaseDto = _mapper.Map<TestCaseLogWithTestCaseDto>(testCaseLog);
        testCaseLogWithTestCaseDto.TestCase = _mapper.Map<TestCaseDto>(testCase);
        return testCaseLogWithTestCaseDto;
    }

    private IQueryable<RequirementEntity> FetchRequirementsAndApplyFilters(RequirementsRequestModel requirementsRequestModel)
    {
        // The order-by key is rewritten here so that the Sort call further down receives the
        // transformed key.
        requirementsRequestModel?.TransformOrderByKey(SortingConstants.ObjKey, SortingConstants.Created);
        var query = GetQueryable()
            .Where(req => req.ProjectId == requirementsRequestModel.ProjectId);

        // Keeps only requirements that have an assignment to the requested test case.
        if (requirementsRequestModel.TestCaseId.HasValue)
        {
            query = query.Where(req =>
                req.RequirementTestCaseAssignments.Any(assignment =>
                    assignment.TestCaseId == requirementsRequestModel.TestCaseId));
        }

        if (!string.IsNullOrWhiteSpace(requirementsRequestModel.Search))
        {
            // The trimmed search text is written back to the model, which the query lambdas read,
            // so " REQ-1 " matches a key, name or label starting with "REQ-1".
            requirementsRequestModel.Search = requirementsRequestModel.Search.Trim();
            query = query.Where(req => req.ObjKey.StartsWith(requirementsRequestModel.Search) ||
                                       req.Name.StartsWith(requirementsRequestModel.Search) ||
                                       req.ObjectLabels.Any(ol => ol.Name.StartsWith(requirementsRequestModel.Search)));
        }

        if (requirementsRequestModel.UpdatedBy.HasValue)
        {
            query = query.Where(req => req.UpdatedBy == requirementsRequestModel.UpdatedBy.Value);
        }

        if (!string.IsNullOrWhiteSpace(requirementsRequestModel.OrderBy))
        {
            query = query.Sort(requirementsRequestModel.OrderBy);
        }

        return query;
    }

    private async Task<List<RequirementExportDto>> GetExportableAsync(RequirementsFilterRequestModel requirementsFilterRequestModel)
    {
        var requirements = FetchFilteredRequirementsQueryable(requirementsFilterRequestModel);

        // Pages the filtered query; Skip 20 with Top 10 returns rows 21 to 30 in the query's
        // order.
        var requirementList = await requirements
            .Skip(requirementsFilterRequestModel.Skip)
            .Take(requirementsFilterRequestModel.Top).ToListAsync(CancellationToken);


        // Merges creator and updater ids into one distinct list, so created by A and updated by A
        // and B gives one lookup for A and B.
        var userList = requirementList.Where(x => x.CreatedBy != null).Select(x => x.CreatedBy.Value).ToList();

        userList.AddRange(requirementList.Where(x => x.UpdatedBy != null).Select(x => x.UpdatedBy.Value).ToList().Distinct());
        userList = userList.Distinct().ToList();

        //Get user information
        var userDtoList = await _userService.GetMultipleUsersByIdsAsync(userList);
        var usersMap = userDtoList.ToDictionary(u => u.Id);

        //Custom fields handling
        var requirementsIds = requirementList.Select(x => x.Id).ToList();
        var customFieldValuesMap = new Dictionary<Guid, List<CustomFieldValueEntity>>();
        await FetchCustomFieldValuesInMap(requirementsIds, customFieldValuesMap);

        var requirementExportDtoList = _mapper.Map<List<RequirementExportDto>>(requirementList);

        foreach (var item in requirementExportDtoList)
        {
            // Falls back to the raw id text when the user isn't found; with no id at all, ToString
            // on an empty nullable Guid yields an empty string.
            item.CreatedByUsername = item.CreatedBy.HasValue && usersMap.ContainsKey(item.CreatedBy.Value) ? usersMap[item.CreatedBy.Value].UserName : item.CreatedBy.ToString();
            item.UpdatedByUsername = item.UpdatedBy.HasValue && usersMap.ContainsKey(item.UpdatedBy.Value) ? usersMap[item.UpdatedBy.Value].UserName : item.UpdatedBy.ToString();

            // Requirements absent from the custom field map keep their mapped custom field values
            // unchanged.
            if (customFieldValuesMap.ContainsKey(item.Id))
            {
                // Each custom field value becomes one "Name : Value" string.
                item.CustomeFieldValues = customFieldValuesMap[item.Id].Select(x => $"{x.Name} : {x.Value}").ToList();
            }
        }

        return requirementExportDtoList;
    }

    private async Task<IEnumerable<RequirementByTestExecutionDto>> GetRequirementsByTestExecutionDtoResult(Guid testExecutionId, IQueryable<RequirementEntity> requirements, HashSet<Guid> testCaseIds, IEnumerable<TestCaseLogDto> testCaseLogsInTestExecution)
    {
        var requirementsList = new List<RequirementByTestExecutionDto>();
        // Loads all matching requirements into memory before building the per-requirement results.
        var requirementList = await requirements.ToListAsync();
        foreach (var req in requirementList)
        {
            // Only assignments whose test case is in the execution's test case set are considered.
            var testCases = req.RequirementTestCaseAssignments.Where(p => testCaseIds.Contains(p.TestCaseId)).Select(en => en.TestCase);
            // ToDictionary requires each test case to appear once per requirement, because
            // duplicate keys make it throw.
            var testCasesMap = testCases.ToDictionary(entity => entity.Id);
            var requirementTestCaseIds = testCases.Select(en => en.Id).ToHashSet();
            var requirementTestCaseLogs = testCaseLogsInTestExecution.Where(log => requirementTestCaseIds.Contains(log.TestCaseId));
            var testCaseLogs = new List<TestCaseLogWithTestCaseDto>();
            // The lookup succeeds for every log, since logs were filtered to test case ids taken
            // from the same map.
            requirementTestCaseLogs.ForEach(log => testCaseLogs.Add(GetTestCaseLogWithTestCaseDto(testCasesMap[log.TestCaseId], log)));
            var objReq = _mapper.Map<RequirementByTestExecutionDto>(req);
            // Counts logs, not distinct test cases, so one test case run with two variations adds
            // 2.
            objReq.TestCaseCount = requirementTestCaseLogs.Count();
            objReq.TestExecutionId = testExecutionId;
            // Orders logs by test case key, then by variation, giving a stable listing per
            // requirement.
            objReq.TestCaseLogs = testCaseLogs.OrderBy(item => item.TestCase.ObjKey).ThenBy(item => item.VariationId);
            objReq.ExecutionResult = GetExecutionResult(requirementTestCaseLogs);
            requirementsList.Add(objReq);
        }
        return requirementsList;
    }
}
