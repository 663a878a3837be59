using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    /// <summary>
    /// The base schedule background task configuration class.
    /// </summary>
    public abstract class ScheduleConfig
    {
        /// <summary>
        /// When true the corresponding tasks are executed
        /// in the context of a transaction. If an error occurs, the transaction is rolled back
        /// and the original transaction retried.
        /// </summary>
        [DefaultValue(false)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool RequiresTransaction { get; set; }

        /// <summary>
        /// The execution timeout for individual executions of
        /// this schedule.
        /// </summary>
        public TimeSpan? Timeout { get; set; }

        /// <summary>
        /// The maximum number of retries for individual executions of
        /// this schedule (0 = no retry).
        /// </summary>
        public int? MaxRetries { get; set; }

        /// <summary>
        /// The tasks priority. The default value is <see cref="BackgroundTaskPriority.Normal" />
        /// </summary>
        [DefaultValue(BackgroundTaskPriority.Normal)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public BackgroundTaskPriority Priority { get; set; } = BackgroundTaskPriority.Normal;
    }
}
