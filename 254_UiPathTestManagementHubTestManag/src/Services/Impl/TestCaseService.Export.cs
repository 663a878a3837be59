/*
 * Serves read-side queries for test cases: export rows for a filtered page, the same filtered page
 * as paged DTOs, a lookup by automation id, and the requirements linked to one test case. Both the
 * export and the paged fetch start from FetchFilteredTestCasesQuerable, so they share one filter
 * and one Skip/Top window. The export first loads the page, then gathers user names, custom field
 * values and requirement assignments for just those test case ids into dictionaries. Finally it
 * fills the mapped DTOs from those dictionaries. Every database call passes the service's
 * CancellationToken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using ClosedXML.Excel;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Attachment.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Common.Constants;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helpers;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PrimitiveTypes;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Orchestrator.Abstractions;
using UiPath.TestManagementHub.SimpleServiceBus.Abstractions;
using UiPath.TestManagementHub.TestManagement.Abstractions.AzureEventHub.Automation.UpdateAssociations;
using UiPath.TestManagementHub.TestManagement.Abstractions.ClientModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels.Reports;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Validators;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.TestManagement.Services.Helpers;
using UiPath.TestManagementHub.UserManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class TestCaseService
    : BaseEntityWithIdService<TestManagementDbContext, TestCaseEntity, TestCaseDto>, ITestCaseService,
        ICloneService<CloneTestCase>, ITestCaseQueryService
{
    public async Task<List<TestCaseExportDto>> GetTestCasesForExportAsync(TestCasesFilterRequestModel requestModel)
    {
        var query = await this.FetchFilteredTestCasesQuerable(requestModel);

        // The page is materialized here, so all later lookups cover only this page's ids; for
        // example, Skip 20 and Top 10 give rows 21 to 30 in query order.
        var testCases = await query.Skip(requestModel.Skip).Take(requestModel.Top).ToListAsync(CancellationToken);

        // Null creator and updater ids are dropped and the rest are de-duplicated, so each user is
        // requested once; creators A, B, A plus updaters B, C become A, B, C.
        var userIdList = testCases.Where(x => x.CreatedBy.HasValue).Select(x => x.CreatedBy.Value).ToList();
        userIdList.AddRange(testCases.Where(x => x.UpdatedBy.HasValue).Select(x => x.UpdatedBy.Value).Distinct().ToList());
        userIdList = userIdList.Distinct().ToList();
        // ToDictionary throws if the user service returns the same Id twice.
        var usernameMap = (await _userService.GetMultipleUsersByIdsAsync(userIdList)).ToDictionary(u => u.Id);
        var tcIds = testCases.Select(x => x.Id).ToList();
        var customFieldsMap = new Dictionary<Guid, List<CustomFieldValueEntity>>();
        // The helpers fill the dictionaries passed in, keyed by test case id, and a test case with
        // no entries has no key, which is why the loop checks ContainsKey.
        await FetchCustomFieldValuesInMap(tcIds, customFieldsMap);
        var requirementTestAssignmentsMap = new Dictionary<Guid, List<RequirementTestCaseAssignmentEntity>>();
        await FetchRequirementTestAssignmentsInMap(tcIds, requirementTestAssignmentsMap);

        // Mapping happens before the username, custom field and requirement columns are set, so
        // the values assigned in the loop replace whatever the mapper produced for them.
        var exportDtos = _mapper.Map<List<TestCaseExportDto>>(testCases);
        foreach (var exportDto in exportDtos)
        {
            // A missing id, or one with no matching user, falls back to the raw id text (empty
            // for none), so an export never loses the column.
            exportDto.CreatedByUsername = exportDto.CreatedBy.HasValue && usernameMap.ContainsKey(exportDto.CreatedBy.Value)
                ? usernameMap[exportDto.CreatedBy.Value].UserName
                : exportDto.CreatedBy.ToString();
            exportDto.UpdatedByUsername = exportDto.UpdatedBy.HasValue && usernameMap.ContainsKey(exportDto.UpdatedBy.Value)
                ? usernameMap[exportDto.UpdatedBy.Value].UserName
                : exportDto.UpdatedBy.ToString();
            if (customFieldsMap.ContainsKey(exportDto.Id))
            {
                // Each value becomes "Name : Value", so a field Priority with value High is
                // exported as "Priority : High"; test cases without entries keep the mapped value.
                exportDto.CustomeFieldValues = customFieldsMap[exportDto.Id]
                    .Select(x => $"{x.Name} : {x.Value}").ToList();
            }

            if (requirementTestAssignmentsMap.ContainsKey(exportDto.Id))
            {
                // Each linked requirement becomes its key in parentheses followed by its name, so
                // key K and name N give "(K) N".
                exportDto.Requirements = requirementTestAssignmentsMap[exportDto.Id]
                    .Select(x => $"({x.Requirement.ObjKey}) {x.Requirement.Name}").ToList();
            }
        }

        return exportDtos;
    }

    public async Task<PagingModel<TestCaseDto>> FetchFilteredTestCasesAsync(TestCasesFilterRequestModel testCasesFilterRequestModel)
    {
        // Uses the same filtered query as the export, so the paged list and the export agree for
        // the same request.
        var queryable = await this.FetchFilteredTestCasesQuerable(testCasesFilterRequestModel);

        // Note the argument order here: Top comes before Skip.
        return await PagingModel<TestCaseDto>.PagingSkipTakeAsync(_mapper, queryable, testCasesFilterRequestModel.Top,
            testCasesFilterRequestModel.Skip, CancellationToken);
    }

    /// <summary>
    /// Retrieves the id of the test case linked to the given automation
    /// </summary>
    /// <exception cref="CustomNotFoundException">If the automation id doesn't exist</exception>
    public async Task<Guid> GetTestCaseIdByAutomationId(Guid automationId)
    {
        // Projecting to a Guid makes FirstOrDefaultAsync return Guid.Empty when no test case has
        // this automation id, instead of null.
        var testCaseId = await this.GetQueryable()
            .Where(tc => tc.AutomationId == automationId)
            .Select(tc => tc.Id)
            .FirstOrDefaultAsync(CancellationToken);

        // An empty id means no match, and it is reported as not found with the automation id
        // attached.
        if (testCaseId.IsNullOrEmpty())
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_TestCase,
                new KeyValuePair<string, object>("automationId", automationId));
        }

        return testCaseId;
    }

    /// <summary>
    /// Retrieves all the requirements linked to a test case.
    /// </summary>
    public async Task<IEnumerable<RequirementDto>> GetRequirementsLinkedToTestCase(Guid testCaseId)
    {
        // Each of the three Include chains walks from the assignments to Requirement again, so
        // every requirement arrives with its Trace, Project and RequirementFile loaded. If the
        // test case does not exist, the null-conditional chain yields null instead of throwing,
        // and that null goes to the mapper.
        var requirements =
            (await GetQueryable()
                .Include(tc => tc.RequirementTestCaseAssignments!).ThenInclude(rt => rt.Requirement)
                    .ThenInclude(r => r.Trace)
                .Include(tc => tc.RequirementTestCaseAssignments!).ThenInclude(rt => rt.Requirement)
                    .ThenInclude(r => r.Project)
                .Include(tc => tc.RequirementTestCaseAssignments!).ThenInclude(rt => rt.Requirement)
                    .ThenInclude(r => r.RequirementFile)
                .FirstOrDefaultAsync(tc => tc.Id == testCaseId, CancellationToken))?
            .RequirementTestCaseAssignments?.Select(rt => rt.Requirement)
            .ToList();

        return _mapper.Map<IEnumerable<RequirementDto>>(requirements);
    }
}
