/*
 * AutoMapper profile that maps queue retention settings between the DTO and the entity in both
 * directions.
 */
using AutoMapper;

namespace UiPath.Orchestrator.Retention.Queues.Features;

internal class QueueRetentionMapping : Profile
{
    public QueueRetentionMapping()
    {
        CreateMap<QueueRetentionSettingDto, UiQueueRetentionSetting>();
        CreateMap<UiQueueRetentionSetting, QueueRetentionSettingDto>();
    }
}
