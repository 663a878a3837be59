/*
 * Builds read-only views of requirements: a flat export list with user names and custom field
 * values, a paged listing, and per-requirement results for one test execution. Export and paged
 * listing both start from FetchFilteredRequirementsQueryable with the same filter model, so they
 * share the same filtering. Export applies Skip and Top itself, while GetAsync hands paging to
 * PagingModel. Export loads users and custom field values once for the whole page and joins them
 * in memory by id. The test-execution view filters logs and test-case ids that the caller
 * supplies.
 */
using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http.Json;
using System.Reflection.Metadata;
using System.Threading;
using System.Threading.Tasks;
using Lucene.Net.QueryParsers.Classic;
using UiPath.Platform.ResourceHandling;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Dictionaries;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.PatchResult;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Utils;
using UiPath.TestManagementHub.Common.Validation;
using UiPath.TestManagementHub.SimpleServiceBus.DefaultImpl;
using UiPath.TestManagementHub.TestManagement.Abstractions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Entities.LogEntity;
using UiPath.TestManagementHub.TestManagement.Abstractions.Models;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Abstractions.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public partial class RequirementService : BaseEntityWithIdService<TestManagementDbContext, RequirementEntity, RequirementDto>, IRequirementService, ICloneService<CloneRequirement>
    {
        public async Task<List<RequirementExportDto>> GetEntitiesForExport(RequirementsFilterRequestModel requirementsFilterRequestModel)
        {
            var queryable = FetchFilteredRequirementsQueryable(requirementsFilterRequestModel);

            // Skip comes before Take, so the filtered order is offset and then bounded; Skip 20
            // with Top 10 returns the 21st to 30th rows.
            var requirementEntities = await queryable
                .Skip(requirementsFilterRequestModel.Skip)
                .Take(requirementsFilterRequestModel.Top)
                .ToListAsync(CancellationToken);

            // Creator ids are gathered first; requirements with no creator are left out rather
            // than sending a null id to the user service.
            var userIds = requirementEntities.Where(
                x => x.CreatedBy.HasValue
            ).Select(x => x.CreatedBy.Value).ToList();

            userIds.AddRange(requirementEntities.Where(
                x => x.UpdatedBy.HasValue
            ).Select(x => x.UpdatedBy.Value).Distinct().ToList());
            // Creator and updater ids share one list, so deduplicating here means a user who both
            // created and updated a requirement is requested once.
            userIds = userIds.Distinct().ToList();
            var usersList = await _userService.GetMultipleUsersByIdsAsync(userIds);
            // ToDictionary throws if the user service returns the same Id twice.
            var usersMap = usersList.ToDictionary(u => u.Id);

            var requirementIds = requirementEntities.Select(x => x.Id).ToList();
            var customFieldValuesMap = new Dictionary<Guid, List<CustomFieldValueEntity>>();
            // The empty map is passed to FetchCustomFieldValuesInMap, and the loop below reads it
            // by requirement Id.
            await FetchCustomFieldValuesInMap(requirementIds, customFieldValuesMap);

            var requirementExportList = _mapper.Map<List<RequirementExportDto>>(requirementEntities);

            foreach (var requirement in requirementExportList)
            {
                // An id with no matching user falls back to the Guid text. A null CreatedBy gives
                // an empty string, because a null Nullable<Guid> formats as empty.
                requirement.CreatedByUsername = requirement.CreatedBy.HasValue && usersMap.ContainsKey(requirement.CreatedBy.Value) ? usersMap[requirement.CreatedBy.Value].UserName: requirement.CreatedBy.ToString();
                requirement.UpdatedByUsername = requirement.UpdatedBy.HasValue && usersMap.ContainsKey(requirement.UpdatedBy.Value) ? usersMap[requirement.UpdatedBy.Value].UserName : requirement.UpdatedBy.ToString();

                // Requirements with no entry in the map keep whatever CustomeFieldValues the
                // mapper produced.
                if (customFieldValuesMap.ContainsKey(requirement.Id))
                {
                    // Each value becomes one "Name : Value" string, for example "Priority : High".
                    requirement.CustomeFieldValues = customFieldValuesMap[requirement.Id].Select(x => $"{x.Name} : {x.Value}").ToList();
                }

            }

            return requirementExportList;
        }

        public override async Task<PagingModel<RequirementDto>> GetAsync(RequirementsFilterRequestModel requirementsFilterRequestModel)
        {
            var queryable = FetchFilteredRequirementsQueryable(requirementsFilterRequestModel);
            // Top is passed before Skip here, which is the reverse of the order used in the export
            // query.
            var pagingModel = await PagingModel<RequirementDto>.PagingSkipTakeAsync(_mapper, queryable, requirementsFilterRequestModel.Top, requirementsFilterRequestModel.Skip, CancellationToken);
            return pagingModel;
        }

        public async Task<IEnumerable<RequirementByTestExecutionDto>> GetRequirementsByTestExecutionId(Guid testExecutionId, IQueryable<RequirementEntity> requirements, HashSet<Guid> testCaseIds, IEnumerable<TestCaseLogDto> testCaseLogsInTestExecution)
        {
            var requirementExtendedResults = new List<RequirementByTestExecutionDto>();
            // The loop below reads RequirementTestCaseAssignments and their TestCase in memory, so
            // the caller's query must bring them along.
            var requirementsList = await requirements.ToListAsync();

            foreach (var requirement in requirementsList)
            {
                // Only test cases assigned to this requirement that also appear in testCaseIds are
                // counted. This is a deferred sequence and is enumerated again on the next two
                // lines.
                var requirementTestCase = requirement.RequirementTestCaseAssignments.Where(en => testCaseIds.Contains(en.TestCaseId)).Select(en => en.TestCase);

                // ToDictionary throws if the same test case is assigned twice within one
                // requirement.
                var testCasesMap = requirementTestCase.ToDictionary(entity => entity.Id);
                var requirementTestCaseIds = requirementTestCase.Select(en => en.Id).ToHashSet();

                // This is deferred and is enumerated again by the ForEach, by Count and by
                // GetExecutionResult.
                var requirementTestCaseLogs = testCaseLogsInTestExecution.Where(tl => requirementTestCaseIds.Contains(tl.TestCaseId));

                IList<TestCaseLogWithTestCaseDto> testCaseLogs = new List<TestCaseLogWithTestCaseDto>();
                requirementTestCaseLogs.ForEach(tl =>
                {
                    // Logs were filtered to ids taken from the same sequence that built
                    // testCasesMap, so the ObjKey lookup below finds an entry for every log here.
                    var logWithTestCase = new TestCaseLogWithTestCaseDto
                    {
                        Id = tl.Id,
                        TestCaseId = tl.TestCaseId,
                        Result = tl.Result,
                        VariationId = tl.VariationId,
                        Description = tl.Description,
                        TestCaseLogAttachments = tl.TestCaseLogAttachments,
                        TestCase = new TestCaseRefKeyNameAndArgumentsDto
                        {
                            Id = tl.TestCaseId,
                            HasArguments = tl.HasArguments,
                            Arguments = tl.Arguments,
                            ObjKey = testCasesMap.TryGetValue(tl.TestCaseId, out var entity)
                                ? entity.ObjKey
                                : null,
                            Name = tl.TestCaseName
                        }
                    };
                    testCaseLogs.Add(logWithTestCase);
                });

                var requirementTestExtendedResult = _mapper.Map<RequirementByTestExecutionDto>(requirement);

                // The count is of logs, not of distinct test cases, so one test case run with two
                // variations counts as 2.
                requirementTestExtendedResult.TestCaseCount = requirementTestCaseLogs.Count();
                requirementTestExtendedResult.TestExecutionId = testExecutionId;
                // Logs are ordered by the test case's ObjKey and then by variation, so a test
                // case's variations sit together.
                requirementTestExtendedResult.TestCaseLogs = testCaseLogs.OrderBy(item => item.TestCase.ObjKey).ThenBy(item => item.VariationId);
                requirementTestExtendedResult.ExecutionResult = GetExecutionResult(requirementTestCaseLogs);

                requirementExtendedResults.Add(requirementTestExtendedResult);
            }


            // There is one result per requirement in query order. A requirement with no matching
            // logs still appears, with a count of 0 and no logs.
            return requirementExtendedResults;
        }
    }
}
