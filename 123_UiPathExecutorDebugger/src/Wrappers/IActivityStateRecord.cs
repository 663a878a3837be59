using System;

namespace UiPath.Executor.Debugger.Wrappers
{
    /// <summary>
    /// A tracking record of an activity's state change, as the executor's tracking hands it on.
    /// </summary>
    public interface IActivityStateRecord
    {
        /// <summary>The workflow instance that the activity runs in.</summary>
        Guid InstanceId { get; }

        /// <summary>The state the activity entered ("Executing", "Closed", ...).</summary>
        string State { get; }

        /// <summary>The workflow instance and the activity's id in it.</summary>
        (Guid InstanceId, string ActivityId) GetActivtiyId();
    }
}
