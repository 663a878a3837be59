/*
 * Serializable record of one schedule's tenant, id, name and stored cron text.
 */
using System;

namespace UiPath.Orchestrator.Scheduling.Validators
{
    [Serializable]
    public class ScheduleCron
    {
        public long TenantId { get; set; }

        public long ScheduleId { get; set; }

        public string ScheduleName { get; set; }

        public string CronExpression { get; set; }
    }
}
