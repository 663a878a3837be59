/*
 * Persisted task data record: reference, result and timing on top of the task definition.
 * Initialize fills a record of any TaskItemType, and InitializeTaskFlow fills one from flow
 * options. The generic form adds a settable typed tenant id.
 */
using System;
using UiPath.Scheduler.Core.TaskFlows;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public interface ITaskDataInfo : ITaskDefinition
    {
        string Reference { get; }
        TaskResultStatus? ResultStatus { get; }
        string ResultValue { get; }
        DateTime CreationTime { get; }
        DateTime? StartTime { get; }
        DateTime? EndTime { get; }
        void Initialize(TaskItemType taskType, string name, string arguments, TaskOptions options, KeyValue tenantId, string externalReference, Guid taskFlowId, DateTime creationTime);
        void InitializeTaskFlow(string arguments, TaskFlowOptions flowOptions, DateTime creationTime);
        void SetId(Guid taskId);
        void SetTaskFlowId(Guid? taskFlowId);
    }

    public interface ITaskDataInfo<TTenantKey> : ITaskDataInfo, ITaskDefinition
    {
        TTenantKey TenantId { get; set; }
    }
}
