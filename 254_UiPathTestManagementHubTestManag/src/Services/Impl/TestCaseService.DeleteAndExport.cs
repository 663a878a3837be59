/*
 * Handles the delete hooks and the export listing for test cases. Before a delete, it loads the
 * test case's test set and requirement assignments, marks the linked objects as modified and
 * publishes one unassignment event per kind with the command's correlation id. After the delete,
 * it starts clean-up and publishes a deletion event. Export loads one page of filtered test cases,
 * fetches users, custom field values and requirement assignments for the whole page, groups them
 * by test case id and fills the mapped export DTOs from those maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public partial class TestCaseService : BaseEntityWithIdService<TestManagementDbContext, TestCaseEntity, TestCaseDto>, ITestCaseService, ICloneService<CloneTestCase>, ITestCaseQueryService

    {
        protected override async Task OnBeforeDelete(TestCaseEntity entity, ICommand command)
        {
            // The assignments are read before the delete happens, so the events can still list
            // every test set that held this test case.
            var toUnassignFromTestSets = await GetQueryable<TestSetTestCaseAssignmentEntity>()
                .Where(elem => elem.TestCaseId == entity.Id).ToListAsync(CancellationToken);
            // A test case with no test set assignments records no modification and publishes no
            // event.
            if (toUnassignFromTestSets.Any())
            {
                // Passes one test set id per assignment row, without removing duplicates.
                await TrackObjectModification(ObjectType.TestSet, toUnassignFromTestSets.Select(x => x.TestSetId).ToArray());
                
                // The whole list is mapped into a single event rather than one event per
                // assignment.
                var ev = _mapper.Map<TestCaseUnassignedFromMultipleTestSets>(toUnassignFromTestSets);
                // Copies the command's correlation id so the event can be traced to the delete
                // request.
                ev.CorrelationId = command.CorrelationId;
                await PublishAsync(ev);
            }

            var toUnassignFromRequirements = await GetQueryable<RequirementTestCaseAssignmentEntity>()
                .Where(elem => elem.TestCaseId == entity.Id).ToListAsync(CancellationToken);
            if (toUnassignFromRequirements.Any())
            {
                // Works like the test set branch, but records the affected requirements.
                await TrackObjectModification(ObjectType.Requirement, toUnassignFromRequirements.Select(x => x.RequirementId).ToArray());

                var ev = _mapper.Map<TestCaseUnassignedFromMultipleRequirements>(toUnassignFromRequirements);
                ev.CorrelationId = command.CorrelationId;
                await PublishAsync(ev);
            }
        }

        protected override async Task OnAfterDelete(TestCaseEntity entity, ICommand command)
        {
            // Clean-up only needs the id, so it runs after the row is gone.
            await TriggerTestCaseCleanUpAsync(entity.Id);

            // The event is mapped from the in-memory entity and enriched with the current
            // operation context.
            var testCaseDeleted = Map<TestCaseDeleted>(entity).UseEventContext(_operationContextAccessor);
            await PublishAsync(testCaseDeleted);
        }

        private async Task<IQueryable<TestCaseEntity>> FetchDynamicTestCasesQueryableAsync(Guid testSetId)
        {
            _logger.LogDebug("FetchDynamicTestCases", testSetId);
            var testCases = GetQueryable();
            // Returns the narrowed query without running it, so callers can still compose it
            // further.
            testCases = await _objectsByLabelFilterProcessor.FilterAsync(testCases, testSetId);

            return testCases;
        }

        /// <summary>
        /// Fetches the custom field values in dictionary, where key is the test case id and value is the list of custom field values
        /// </summary>
        private async Task FetchCustomFieldValuesInMap(List<Guid> testCasesIds, Dictionary<Guid, List<CustomFieldValueEntity>> customFieldValuesMap)
        {
            // One query loads values for all ids at once. Entity Framework turns Contains into an
            // IN list, which avoids a round trip per test case.
            var customFieldValues = await GetQueryable<CustomFieldValueEntity>()
                    .Where(c => testCasesIds.Contains(c.ObjectId))
                    .ToListAsync(CancellationToken);

            if (customFieldValues != null && customFieldValues.Count > 0)
            {
                foreach (var customFieldValue in customFieldValues)
                {
                    // Groups the rows by owning test case. For example, values A and B on test
                    // case X and C on Y give {X: [A, B], Y: [C]}.
                    if (customFieldValuesMap.ContainsKey(customFieldValue.ObjectId))
                    {
                        var existingList = customFieldValuesMap[customFieldValue.ObjectId];
                        existingList.Add(customFieldValue);
                        customFieldValuesMap[customFieldValue.ObjectId] = existingList;
                    }
                    else
                    {
                        customFieldValuesMap.Add(customFieldValue.ObjectId, new List<CustomFieldValueEntity>() { customFieldValue });
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the requirement test assignments in dictionary, where key is the test case id
        /// </summary>
        private async Task FetchRequirementTestAssignmentsInMap(List<Guid> testCasesIds, Dictionary<Guid, List<RequirementTestCaseAssignmentEntity>> requirementTestAssignmentMap)
        {
            // Loads every requirement assignment for the page in one query, filtered by
            // TestCaseId.
            var requirementTestAssignmentList = await GetQueryable<RequirementTestCaseAssignmentEntity>()
                    .Where(c => testCasesIds.Contains(c.TestCaseId))
                    .ToListAsync(CancellationToken);

            if (requirementTestAssignmentList != null && requirementTestAssignmentList.Count > 0)
            {
                foreach (var requirementTestAssignment in requirementTestAssignmentList)
                {
                    if (requirementTestAssignmentMap.ContainsKey(requirementTestAssignment.TestCaseId))
                    {
                        var existingList = requirementTestAssignmentMap[requirementTestAssignment.TestCaseId];
                        existingList.Add(requirementTestAssignment);
                        requirementTestAssignmentMap[requirementTestAssignment.TestCaseId] = existingList;
                    }
                    else
                    {
                        requirementTestAssignmentMap.Add(requirementTestAssignment.TestCaseId, new List<RequirementTestCaseAssignmentEntity>() { requirementTestAssignment });
                    }
                }
            }
        }

        /// <summary>
        /// Get all the TestCase for export
        /// </summary>
        private async Task<List<TestCaseExportDto>> GetExportableAsync(TestCasesFilterRequestModel requestModel)
        {
            // Paging is applied before loading. With Skip = 20 and Top = 10, only rows 21 to 30 of
            // the filtered query are read.
            var testCases = await FetchFilteredTestCasesQuerable(requestModel);

            var testCaseList = await testCases
                .Skip(requestModel.Skip)
                .Take(requestModel.Top)
                .ToListAsync(CancellationToken);

            // Gathers creator and updater ids and removes duplicates, so each user is requested
            // once even if they appear on many rows.
            var userList = testCaseList.Where(x => x.CreatedBy != null).Select(x => x.CreatedBy.Value).ToList();
            userList.AddRange(testCaseList.Where(x => x.UpdatedBy != null).Select(x => x.UpdatedBy.Value).Distinct().ToList());
            userList = userList.Distinct().ToList();

            var usersTask = _userService.GetMultipleUsersByIdsAsync(userList);
            // Keys the users by Id so each DTO can look up its user in constant time.
            var usersMap = (await usersTask).ToDictionary(u => u.Id);

            var testCasesIds = testCaseList.Select(x => x.Id).ToList();

            var customFieldValuesMap = new Dictionary<Guid, List<CustomFieldValueEntity>>();
            await FetchCustomFieldValuesInMap(testCasesIds, customFieldValuesMap);

            var requirementTestAssignmentMap = new Dictionary<Guid, List<RequirementTestCaseAssignmentEntity>>();
            await FetchRequirementTestAssignmentsInMap(testCasesIds, requirementTestAssignmentMap);

            // The DTO list keeps the page order, and every enrichment below is matched by item.Id.
            var testCaseExportDtoList = _mapper.Map<List<TestCaseExportDto>>(testCaseList);

            foreach (var item in testCaseExportDtoList)
            {
                // Falls back to the raw id text when the user is not found. A null CreatedBy
                // becomes an empty string, because a null nullable's ToString returns "".
                item.CreatedByUsername = item.CreatedBy.HasValue && usersMap.ContainsKey(item.CreatedBy.Value) ? usersMap[item.CreatedBy.Value].UserName : item.CreatedBy.ToString();

                item.UpdatedByUsername = item.UpdatedBy.HasValue && usersMap.ContainsKey(item.UpdatedBy.Value) ? usersMap[item.UpdatedBy.Value].UserName : item.UpdatedBy.ToString();

                // Test cases without custom values keep whatever the mapper assigned.
                if (customFieldValuesMap.ContainsKey(item.Id)) {
                    // Each value is flattened to "Name : Value", for example "Priority : High".
                    item.CustomeFieldValues = customFieldValuesMap[item.Id].Select(x => x.Name + " : " + x.Value).ToList();
                }

                if (requirementTestAssignmentMap.ContainsKey(item.Id))
                {
                    // Each requirement is written as "(ObjKey) Name", for example "(RQ-1) Login".
                    // This reads the Requirement navigation of each assignment.
                    item.Requirements = requirementTestAssignmentMap[item.Id].Select(x => "(" + x.Requirement.ObjKey + ") " + x.Requirement.Name).ToList();
                }
            }

            // The list holds at most Top items, in the order of the filtered query.
            return testCaseExportDtoList;
        }
    }
}
