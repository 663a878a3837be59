/*
 * Builds filtered, sorted and paged requirement queries for a project, groups custom field values
 * by their owning requirement, and queues requirement cloning as a background task.
 * FetchFilteredRequirementsQueryable composes an IQueryable step by step (project, test case,
 * labels, search, updater, order), and GetFilteredRequirementsAsync passes it to the paging
 * helper, so the filters are not run here. Search text goes through HandleSearchRequest, which
 * picks full-text or prefix matching from the search configuration. CloneAsync copies nothing
 * itself; it maps the command into background task arguments and enqueues them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper.QueryableExtensions;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Domain;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.TestManagement.Persistence;
using Task = System.Threading.Tasks.Task;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using System.Collections.Immutable;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using AutoMapper;
using UiPath.Scheduler.Core.BackgroundTasks;
using AbstractionBackgroundTasks = UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public partial class RequirementService : BaseEntityWithIdService<TestManagementDbContext, RequirementEntity, RequirementDto>, IRequirementService, ICloneService<CloneRequirement>
    {
        /// <summary>
        /// Adds each custom field value whose ObjectId is in requirementsIds to the caller's map,
        /// keyed by that ObjectId. The map is changed in place, and existing lists are extended
        /// rather than replaced: two values for requirement A and one for B give A→[v1,v2] and
        /// B→[v3].
        /// </summary>
        private async Task FetchCustomFieldValuesInMap(List<Guid> requirementsIds, Dictionary<Guid, List<CustomFieldValueEntity>> customFieldValuesMap)
        {
            // EF Core turns Contains on the id list into an IN filter, so a single query loads the
            // values for all ids; an empty list matches no rows and leaves the map unchanged.
            var customFieldValues = await GetQueryable<CustomFieldValueEntity>().Where(c => requirementsIds.Contains(c.ObjectId)).ToListAsync(CancellationToken);
            if (customFieldValues != null && customFieldValues.Count > 0) {
                foreach (var customFieldValue in customFieldValues) {
                    if (customFieldValuesMap.ContainsKey(customFieldValue.ObjectId)) {
                        var existingList = customFieldValuesMap[customFieldValue.ObjectId];
                        existingList.Add(customFieldValue);
                        customFieldValuesMap[customFieldValue.ObjectId] = existingList;
                    }
                    else {
                        customFieldValuesMap.Add(customFieldValue.ObjectId, new List<CustomFieldValueEntity> { customFieldValue });
                    }
                }
            }
        }

        public async Task<PagingModel<RequirementDto>> GetFilteredRequirementsAsync(RequirementsFilterRequestModel requirementsFilterRequestModel)
        {
            // The query is only composed here; it goes to the paging helper with the mapper, Top
            // and Skip, and that helper produces the page of RequirementDto.
            var requirements = FetchFilteredRequirementsQueryable(requirementsFilterRequestModel);

            return await PagingModel<RequirementDto>.PagingSkipTakeAsync(_mapper, requirements, requirementsFilterRequestModel.Top, requirementsFilterRequestModel.Skip, CancellationToken);
        }

        private IQueryable<RequirementEntity> FetchFilteredRequirementsQueryable(RequirementsFilterRequestModel requirementsFilterRequestModel)
        {
            // Rewrites the OrderBy key through TransformOrderByKey with the ObjKey and Created
            // sorting constants; it must run before the Sort step at the end reads OrderBy.
            requirementsFilterRequestModel?.TransformOrderByKey(SortingConstants.ObjKey, SortingConstants.Created);

            var requirements = GetQueryable()
                .Where(req => req.ProjectId == requirementsFilterRequestModel!.ProjectId);

            if (requirementsFilterRequestModel!.TestCaseId != null)
            {
                // Keeps only requirements that have at least one assignment to the given test
                // case.
                requirements = requirements.Where(req => req.RequirementTestCaseAssignments.Any(assignment => assignment.TestCaseId == requirementsFilterRequestModel.TestCaseId));
            }

            if (requirementsFilterRequestModel.Labels is { Length: > 0 })
            {
                // Blank or whitespace labels are dropped and written back to the request. If every
                // label was blank, no label filter is applied, so ["", " "] returns all
                // requirements rather than none. Otherwise a requirement matches if any of its
                // labels is in the list.
                requirementsFilterRequestModel.Labels = requirementsFilterRequestModel.Labels.Where(x => !String.IsNullOrWhiteSpace(x)).ToArray();
                if (requirementsFilterRequestModel.Labels is { Length: > 0 })
                    requirements = requirements.Where(requirement => requirement.ObjectLabels.Any(label => requirementsFilterRequestModel.Labels.Contains(label.Name)));
            }

            if (!string.IsNullOrWhiteSpace(requirementsFilterRequestModel.Search))
            {
                // The search text is trimmed here and trimmed again inside HandleSearchRequest.
                requirements = HandleSearchRequest(requirements, requirementsFilterRequestModel.Search.Trim());
            }

            if (requirementsFilterRequestModel.UpdatedBy != null)
            {
                requirements = requirements.Where(req => req.UpdatedBy == requirementsFilterRequestModel.UpdatedBy.Value);
            }

            if (!string.IsNullOrWhiteSpace(requirementsFilterRequestModel.OrderBy))
            {
                // Sorting runs last so it orders the already filtered set; without OrderBy no
                // ordering is added here.
                requirements = requirements.Sort(requirementsFilterRequestModel.OrderBy);
            }

            return requirements;
        }

        private IQueryable<RequirementEntity> HandleSearchRequest(IQueryable<RequirementEntity> requirements, string search)
        {
            if (this._searchConfiguration.SearchProvider == SearchProvider.Sql)
            {
                // Escapes Lucene query syntax characters and replaces each space with '?', so "foo
                // bar" becomes foo?bar.
                search = Lucene.Net.QueryParsers.Classic.QueryParserBase.Escape(search.Trim()).Replace(' ', '?');
                // Wraps the term in quotes with a trailing '*', giving "foo?bar*", which SQL
                // Server full-text CONTAINS reads as a prefix term; a match on the key, the name
                // or any label name is enough.
                search = string.Format(CultureInfo.InvariantCulture, "\"{0}*\"", search);
                return requirements.Where(req => SqlServerDbFunctionsExtensions.Contains(EF.Functions, req.ObjKey, search) ||
                                                 SqlServerDbFunctionsExtensions.Contains(EF.Functions, req.Name, search) || req.ObjectLabels.Any(ol => SqlServerDbFunctionsExtensions.Contains(EF.Functions, ol.Name, search)));
            }
            else
            {
                // Without the SQL provider, a plain prefix match on the key, the name or any label
                // name is used instead.
                return requirements.Where(req => req.ObjKey.StartsWith(search) || req.Name.StartsWith(search) ||
                                                 req.ObjectLabels.Any(ol => ol.Name.StartsWith(search)));
            }
        }

        public async Task CloneAsync(CloneCommand<CloneRequirement> command)
        {
            // Maps the command's includes to the background-task Requirement type that the clone
            // arguments carry.
            var includes = _mapper.Map<AbstractionBackgroundTasks.Requirement>(command.Includes);

            var args = new CloneBackgroundTaskArgs<AbstractionBackgroundTasks.Requirement>
            {
                Name = command.Name,
                SourceId = command.SourceId,
                CorrelationId = command.CorrelationId,
                Includes = includes,
                ProjectId = command.ProjectId,
                TenantId = command.TenantId
            };

            // Queues the clone handler to run now, with up to 3 retries and the shared clone
            // timeout; the correlation and tenant ids go into both the arguments and the options.
            // The copying is done later by the handler, not by this method.
            await _backgroudTaskService.EnqueueAsync<BackgroundTasks.CloneRequirementBackgroundTaskHandler>(args,
                new BackgroundTaskOptions
                {
                    ScheduledTime = DateTime.UtcNow,
                    CorrelationId = command.CorrelationId,
                    TenantId = command.TenantId,
                    MaxRetries = 3,
                    Timeout = TmhConstants.CloneBackgroundTaskTimeout
                });
        }
    }
}
