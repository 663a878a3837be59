/*
 * Reads, sets, clears and queries retention settings as DTOs, each keyed by a queue definition id;
 * the query takes OData query options and returns a query result of settings.
 */
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.OData;

namespace UiPath.Orchestrator.Retention.Queues.Features;

public interface IQueueRetentionService
{
    Task<QueueRetentionSettingDto> GetAsync(long queueDefinitionId);

    Task SetAsync(long queueDefinitionId, QueueRetentionSettingDto retention);

    Task UnsetAsync(long queueDefinitionId);

    Task<QueryResult<QueueRetentionSettingDto>> QueryAsync(IQueryOptions<QueueRetentionSettingDto> queryOptions);
}
