/*
 * Read-only queries over object labels, each starting from GetQueryable and returning DTOs mapped
 * with _mapper or plain label names. Results are narrowed by project, object or object type, with
 * an optional prefix search on Name. GetAllByTemplateIdAsync applies optional sorting and then
 * Skip/Top paging; the other methods return a single label or a whole list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public partial class ObjectLabelService : BaseEntityWithIdService<TestManagementDbContext, ObjectLabelEntity, ObjectLabelDto>, IObjectLabelService, IObjectLabelSharedService
    {
        /// <summary>
        /// Filters on ProjectId and ObjectType. The request model's Search, OrderBy, Top and Skip
        /// then narrow, order and page the result.
        /// </summary>
        public async Task<PagingModel<ObjectLabelDto>> GetAllByTemplateIdAsync(ObjectLabelsRequestModel requestModel)
        {
            var entities = GetQueryable()
                .Where(elem => elem.ProjectId == requestModel.ProjectId && elem.ObjectType == requestModel.ObjectType)
                .Distinct();

            // A null, empty or whitespace search skips the filter, so every label of that project
            // and object type stays in the query.
            if (!requestModel.Search.IsNullOrWhiteSpace())
            {
                // Prefix match only: a search of "Reg" finds "Regression" but not "Smoke-Reg".
                entities = entities.Where(label => label.Name.StartsWith(requestModel.Search));
            }

            if (!requestModel.OrderBy.IsNullOrWhiteSpace())
            {
                entities = entities.Sort(requestModel.OrderBy);
            }

            return await PagingModel<ObjectLabelDto>.PagingSkipTakeAsync(_mapper, entities, requestModel.Top, requestModel.Skip, CancellationToken);
        }

        public async Task<ObjectLabelDto> GetByNameAndObjectIdAsync(Guid projectId, Guid objectId, string name)
        {
            // When no label matches all three values, the entity is null, and that null is what
            // gets mapped.
            var entity = await GetQueryable()
                .FirstOrDefaultAsync(e => e.ProjectId == projectId && e.ObjectId == objectId && e.Name == name, CancellationToken);

            return _mapper.Map<ObjectLabelDto>(entity);
        }

        public async Task<IEnumerable<ObjectLabelDto>> GetList(Guid objectId)
        {
            // Only ObjectId is filtered here, with no project check.
            var entities = GetQueryable()
                .Where(e => e.ObjectId == objectId)
                .Distinct();

            return await _mapper.ProjectTo<ObjectLabelDto>(entities).ToListAsync(CancellationToken);
        }

        public async Task<IEnumerable<string>> GetDistinctNames(IEnumerable<Guid> objectIds, string searchToken)
        {
            // An empty objectIds collection matches no rows, so the result is an empty list.
            var entities = GetQueryable()
                .Where(e => objectIds.Contains(e.ObjectId));

            if (!searchToken.IsNullOrWhiteSpace())
            {
                entities = entities.Where(o => o.Name.StartsWith(searchToken));
            }

            // Distinct applies to names, so if two objects both carry "smoke", it appears once.
            var distinctLabels = await entities.Select(o => o.Name).Distinct().ToListAsync(CancellationToken);
            return distinctLabels;
        }
    }
}
