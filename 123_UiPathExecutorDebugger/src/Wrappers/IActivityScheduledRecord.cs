using System;

namespace UiPath.Executor.Debugger.Wrappers
{
    /// <summary>
    /// A tracking record of an activity scheduling a child, as the executor's tracking hands it on.
    /// </summary>
    public interface IActivityScheduledRecord
    {
        /// <summary>The workflow instance and the id of the activity that schedules the child.</summary>
        (Guid InstanceId, string ActivityId) GetActivtiyId();

        /// <summary>The workflow instance and the id of the scheduled child.</summary>
        (Guid InstanceId, string ActivityId) GetChildId();
    }
}
