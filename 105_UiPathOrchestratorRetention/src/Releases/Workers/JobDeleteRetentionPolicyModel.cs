/*
 * Holds one row of the report written before a job is deleted by a release retention policy: job
 * identity, reference, state and its creation, start and end times. Each property carries a
 * `Reportable` attribute with a distinct `Index` from 1 to 7 and a resource name. The writer's CSV
 * export fills these properties from the deletable job records.
 */
using System;
using UiPath.Orchestrator.Application.Reports;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Resources.Server;
using UiPath.Orchestrator.Retention.Abstractions;

namespace UiPath.Orchestrator.Retention.Releases.Workers
{
    public class JobDeleteRetentionPolicyModel : BaseRetentionPolicyModel
    {
        [Reportable(Index = 1, Name = nameof(Resource.JobId), ResourceType = typeof(Resource))]
        public long JobId { get; set; }

        [Reportable(Index = 2, Name = nameof(Resource.JobKey), ResourceType = typeof(Resource))]
        public Guid JobKey { get; set; }

        [Reportable(Index = 3, Name = nameof(Resource.Reference), ResourceType = typeof(Resource))]
        public string Reference { get; set; }

        [Reportable(Index = 4, Name = nameof(Resource.State), ResourceType = typeof(Resource))]
        public JobState State { get; set; }

        /// <summary>
        /// The three times are nullable, because a job may have no start or end time; the writer's
        /// CSV export turns a null time into a null cell value instead of a formatted date.
        /// </summary>
        [Reportable(Index = 5, Name = nameof(Resource.Created), ResourceType = typeof(Resource))]
        public DateTime? CreationTime { get; set; }

        [Reportable(Index = 6, Name = nameof(Resource.Started), ResourceType = typeof(Resource))]
        public DateTime? StartTime { get; set; }

        [Reportable(Index = 7, Name = nameof(Resource.Ended), ResourceType = typeof(Resource))]
        public DateTime? EndTime { get; set; }
    }
}
