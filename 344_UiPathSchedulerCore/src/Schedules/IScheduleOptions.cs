/*
 * Options for creating a schedule. The Id is optional, and only StartTime and EndTime are
 * settable.
 */
using System;

namespace UiPath.Scheduler.Core.Schedules;

public interface IScheduleOptions
{
    Guid? Id { get; }
    string Name { get; }
    bool Enabled { get; }
    KeyValue TenantId { get; }
    string ScheduleType { get; }
    object? Configuration { get; }
    DateTime? StartTime { get; set; }
    DateTime? EndTime { get; set; }
}
