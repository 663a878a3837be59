/*
 * Describes a schedule: its handler type, its arguments and configuration as strings, its schedule
 * type and an optional start and end time. The generic variant adds a typed tenant id.
 */
using System;

namespace UiPath.Scheduler.Core.BackgroundTasks;

public interface IScheduleInfo
{
    Guid Id { get; }
    string Name { get; set; }
    bool Enabled { get; set; }
    KeyValue TenantKey { get; }
    string HandlerType { get; }
    string? Arguments { get; set; }
    string ScheduleType { get; }
    string? Configuration { get; set; }

    DateTime? StartTime { get; set; }
    DateTime? EndTime { get; set; }
    /// <summary>
    /// Id has no setter here, so SetId is how an instance receives its Id, while Initialize fills
    /// it from a handler type, arguments and options.
    /// </summary>
    void Initialize(string handlerType, string? arguments, IScheduleOptions options);
    void SetId(Guid id);
}

public interface IScheduleInfo<TTenantKey> : IScheduleInfo
{
    TTenantKey TenantId { get; set; }
}
