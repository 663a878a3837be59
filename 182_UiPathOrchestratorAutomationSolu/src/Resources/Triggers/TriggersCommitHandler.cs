/*
 * Adds trigger support to the shared ResourcesCommitHandler, with ids as long. One override hands
 * folder ids to the process schedules service to get entity ids for those folders. The other turns
 * on the given schedules in a single batch call to the same service.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.AutomationSolutions.Core.Services.Commit;
using UiPath.Orchestrator.Core.Caching;

namespace UiPath.Orchestrator.AutomationSolutions.Resources.Triggers;

public class TriggersCommitHandler(
    IFoldersHierarchyCache foldersHierarchyCache,
    IUnitOfWorkManager unitOfWorkManager,
    IProcessSchedulesService processScheduleService,
    IUiSession session) : ResourcesCommitHandler<long>(foldersHierarchyCache, unitOfWorkManager, session)
{
    private readonly IProcessSchedulesService _processScheduleService = processScheduleService;

    protected override Task<IDictionary<long, IEnumerable<long>>> GetEntityIdsFromFoldersAsync(IList<long> folderIds)
    {
        return _processScheduleService.GetEntityIdsFromFoldersAsync(folderIds);
    }

    protected override async Task HandleAsync(IEnumerable<long> solutionResourcesIds)
    {
        // Reads the sequence into an array once. Passing true enables every listed schedule, and
        // an empty input gives an empty array.
        await _processScheduleService.SetEnabledAsync(solutionResourcesIds.ToArray(), true);
    }
}
