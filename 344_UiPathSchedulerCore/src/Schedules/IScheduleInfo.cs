/*
 * Stored schedule: handler type, arguments, schedule type and its configuration, an optional start
 * and end time, and an enabled flag. Initialize fills it from handler type, arguments and options;
 * SetId assigns the id.
 */
using System;

namespace UiPath.Scheduler.Core.Schedules
{
    public interface IScheduleInfo
    {
        Guid Id { get; }
        string Name { get; set; }
        bool Enabled { get; set; }
        KeyValue TenantKey { get;  }
        string HandlerType { get;  }
        string Arguments { get; set; }
        string ScheduleType { get; }
        string Configuration { get; set; }
        DateTime? StartTime { get; set; }
        DateTime? EndTime { get; set; }
        void Initialize(string handlerType, string arguments, IScheduleOptions options);
        void SetId(Guid id);
    }
}
