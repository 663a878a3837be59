/*
 * Carries maintenance window settings: an enabled flag, a job stop strategy, a cron schedule with
 * its time zone, a duration and the next execution time, if any.
 */
using System;
using UiPath.Hypervisor.Client.Models;

namespace UiPath.Orchestrator.Application.Dto.CloudResources
{
    public class MaintenanceWindowDto
    {
        public bool Enabled { get; set; }
        public JobStopStrategy JobStopStrategy { get; set; }
        public string CronExpression { get; set; }
        public string TimezoneId { get; set; }
        public int Duration { get; set; }
        public DateTime? NextExecutionTime { get; set; }
    }
}
