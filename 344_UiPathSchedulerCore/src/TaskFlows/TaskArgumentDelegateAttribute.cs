using System;

namespace UiPath.Scheduler.Core.TaskFlows
{
    /// <summary>
    /// Specify the name used for serializing a task argument delegate
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TaskArgumentDelegateAttribute : Attribute
    {
        public TaskArgumentDelegateAttribute(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Serialized name of the delegate class, kept stable even when the class is renamed.
        /// </summary>
        public string Name { get; }
    }
}
