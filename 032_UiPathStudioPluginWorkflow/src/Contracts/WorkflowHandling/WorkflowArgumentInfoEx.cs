using System;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Contracts.WorkflowHandling
{
    /// <summary>
    /// An argument's serializable description together with its resolved value type, which only the
    /// process that loaded the type can hold.
    /// </summary>
    public class WorkflowArgumentInfoEx
    {
        public WorkflowArgumentInfoEx(WorkflowArgumentInfo serializableInfo, Type type)
        {
            SerializableInfo = serializableInfo;
            Type = type;
        }

        public WorkflowArgumentInfo SerializableInfo { get; }

        public Type Type { get; }
    }
}
