/*
 * Fixed string names for scheduler background tasks, their schedules, the "nss" schema and one
 * schedule id.
 */
using System.Diagnostics.CodeAnalysis;

namespace Notification.Common.Domain.Constants
{
    [ExcludeFromCodeCoverage]
    public class SchedulerConstants
    {
        public const string BackgroundTasks = "BackgroundTasks";
        public const string BackgroundTaskSchedules = "BackgroundTaskSchedules";
        public const string Schema = "nss";
        public const string SCHEDULE_ID = "A923FCAF-A17A-4187-BC96-DD467E2A5336";
        /// <summary>
        /// The protected constructor blocks direct instantiation but still allows subclassing.
        /// </summary>
        protected SchedulerConstants() { }
    }
}
