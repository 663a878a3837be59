/*
 * Describes one finished job as a flat camelCase JSON record: its id, the robot and machine that
 * ran it, queue processing figures, its state, three timestamps and a duration in seconds. Each
 * member is nullable and none is validated, so a field missing from a payload comes back as null
 * rather than zero or DateTime.MinValue.
 */
namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using System;

    public class FinishedJobDetails
    {
        /// <summary>
        /// Initializes a new instance of the FinishedJobDetails class.
        /// </summary>
        public FinishedJobDetails() { }

        /// <summary>
        /// Initializes a new instance of the FinishedJobDetails class.
        /// </summary>
        public FinishedJobDetails(long? jobId = default(long?), string robotName = default(string), string machineName = default(string), int? queueItemsProcessedCount = default(int?), string queuesProcessed = default(string), int? jobState = default(int?), System.DateTime? creationTime = default(System.DateTime?), System.DateTime? startTime = default(System.DateTime?), System.DateTime? endTime = default(System.DateTime?), int? durationInSeconds = default(int?))
        {
            JobId = jobId;
            RobotName = robotName;
            MachineName = machineName;
            QueueItemsProcessedCount = queueItemsProcessedCount;
            // QueuesProcessed is one string rather than a list, and QueueItemsProcessedCount is a
            // separate number; nothing here derives one from the other.
            QueuesProcessed = queuesProcessed;
            // JobState is a raw int with no enum mapping in this type, so any numeric state is
            // accepted as is.
            JobState = jobState;
            CreationTime = creationTime;
            StartTime = startTime;
            EndTime = endTime;
            // DurationInSeconds is stored as supplied and is not computed from StartTime and
            // EndTime here.
            DurationInSeconds = durationInSeconds;
        }
        [JsonProperty(PropertyName = "jobId")]
        public long? JobId { get; set; }

        [JsonProperty(PropertyName = "robotName")]
        public string RobotName { get; set; }

        [JsonProperty(PropertyName = "machineName")]
        public string MachineName { get; set; }

        [JsonProperty(PropertyName = "queueItemsProcessedCount")]
        public int? QueueItemsProcessedCount { get; set; }

        [JsonProperty(PropertyName = "queuesProcessed")]
        public string QueuesProcessed { get; set; }

        [JsonProperty(PropertyName = "jobState")]
        public int? JobState { get; set; }

        [JsonProperty(PropertyName = "creationTime")]
        public System.DateTime? CreationTime { get; set; }

        [JsonProperty(PropertyName = "startTime")]
        public System.DateTime? StartTime { get; set; }

        [JsonProperty(PropertyName = "endTime")]
        public System.DateTime? EndTime { get; set; }

        [JsonProperty(PropertyName = "durationInSeconds")]
        public int? DurationInSeconds { get; set; }

    }
}
