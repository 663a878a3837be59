/*
 * Class-level attribute carrying one Persist flag, true unless false is passed; at most one per
 * class.
 */
using System;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TaskDataPersistAttribute : Attribute
    {
        public TaskDataPersistAttribute(bool persist = true)
        {
            Persist = persist;
        }

        public bool Persist { get; }
    }
}
