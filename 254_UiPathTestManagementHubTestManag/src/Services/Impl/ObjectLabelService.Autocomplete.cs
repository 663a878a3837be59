/*
 * Reads and deletes object labels: two label-name queries filter by project, optionally narrow by
 * a name prefix and return each name once, one paged and one as a full list. Delete removes a
 * query's labels, saves them through the given unit of work and then publishes one deleted event
 * per label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using UiPath.Scheduler.Core.Transactions;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public partial class ObjectLabelService : BaseEntityWithIdService<TestManagementDbContext, ObjectLabelEntity, ObjectLabelDto>, IObjectLabelService, IObjectLabelSharedService
    {
        public async Task<PagingModel<string>> PagingObjectLabelsAsync(ObjectLabelsRequestModel requestModel)
        {
            // Names repeat across label rows, so they are deduplicated before sorting, which makes
            // paging over distinct names stable.
            IQueryable<string> queryable = GetQueryable()
                .Where(elem => elem.ProjectId == requestModel.ProjectId && elem.ObjectType == requestModel.ObjectType)
                .Select(y => y.Name)
                .Distinct()
                .OrderBy(labelName => labelName);

            // A blank or whitespace-only search is ignored; with Search "Reg", names "Reg",
            // "Regression" and "Smoke" page as "Reg", "Regression".
            if (!string.IsNullOrWhiteSpace(requestModel.Search))
            {
                queryable = queryable.Where(name => name.StartsWith(requestModel.Search));
            }
            
            return 
            await PagingModel<string>.PagingSkipTakeAsync(_mapper, 
                queryable, requestModel.Top, requestModel.Skip, CancellationToken);
        }

        public async Task<IList<string>> GetAutocompleteForObjectLabelsAsync(Guid projectId, string searchToken)
        {
            // Unlike paging, this excludes system labels and does not filter by object type.
            var queryable = GetQueryable().Where(e => e.ProjectId == projectId
                                                      && !e.SystemLabel);

            if (!string.IsNullOrWhiteSpace(searchToken))
            {
                queryable = queryable.Where(ol=>ol.Name.StartsWith(searchToken));
            }

            // The result is neither ordered nor paged, so every matching distinct name comes back.
            return await queryable
                .Select(y => y.Name)
                .Distinct()
                .ToListAsync(CancellationToken);

        }
       

        [UnitOfWork(isTransactional: true)]
        public async Task Delete(IQueryable<ObjectLabelEntity> entitiesToDelete, IUnitOfWork uow, Guid correlationId)
        {
            // With no matching rows, nothing is removed, saved or published.
            var anyEntitiesToDelete =
                await entitiesToDelete.AnyAsync(CancellationToken);

            if (anyEntitiesToDelete)
            {
                // Events are mapped before the rows are removed and saved, so they describe the
                // labels as they stood before deletion.
                var events =
                    _mapper
                        .Map<IEnumerable<ObjectLabelDeleted>>(entitiesToDelete);

                GetEntitySet().RemoveRange(entitiesToDelete);

                // Saving precedes publishing, so events go out only after the delete was written
                // without an exception.
                await uow.SaveChangesAsync(CancellationToken);

                foreach (var objectLabelDeleted in events)
                {
                    // Every event carries the caller's correlation id.
                    objectLabelDeleted.CorrelationId = correlationId;
                    await _simpleServiceBus.Publish<ObjectLabelDeleted>(objectLabelDeleted);
                }
            }
        }
    }
}
