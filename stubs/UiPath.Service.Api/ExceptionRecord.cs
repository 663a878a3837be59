// Stand-in for the robot API's exception record: what the executor reports when an activity of a
// running workflow throws (the file, the activity, and the error's type and message).
using System;

namespace UiPath.Models
{
    [Serializable]
    public class ExceptionRecord
    {
        public string WorkflowFilePath { get; set; }

        /// <summary>The activity that threw (null when it is not known).</summary>
        public ActivityInfo ActivityInfo { get; set; }

        public string ActivityId => ActivityInfo?.Id;

        public ErrorInfo Error { get; set; }
    }

    /// <summary>An activity of a running workflow: its display name, id, instance id and type name.</summary>
    [Serializable]
    public class ActivityInfo
    {
        public ActivityInfo(string name, string id, string instanceId, string typeName)
        {
            Name = name;
            Id = id;
            InstanceId = instanceId;
            TypeName = typeName;
        }

        public string Name { get; }

        public string Id { get; }

        public string InstanceId { get; }

        public string TypeName { get; }
    }

    /// <summary>An error: the exception's type name and message.</summary>
    [Serializable]
    public class ErrorInfo
    {
        public string Type { get; set; }

        public string Message { get; set; }
    }
}
