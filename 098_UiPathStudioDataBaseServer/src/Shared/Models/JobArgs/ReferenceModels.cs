using System;

namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs
{
    /// <summary>
    /// An activity that a query found: its id (or, for an activity without one, its position in
    /// the workflow) and its type.
    /// </summary>
    [Serializable]
    public class ActivityReference
    {
        public string Id { get; set; }

        public string PositionalId { get; set; }

        public string Type { get; set; }
    }

    /// <summary>
    /// An activity's reference to an object of the object library: the object's id ("EmptyObjectReference"
    /// when none is selected yet) and the library contents that the activity supports.
    /// </summary>
    [Serializable]
    public class ObjectReference
    {
        public const string EmptyObjectId = "EmptyObjectReference";

        public string ObjectId { get; set; }

        public string[] SupportedContent { get; set; }

        public ActivityReference Activity { get; set; }

        public bool HasSupportedContentValue => SupportedContent != null && SupportedContent.Length > 0;

        public bool IsEmpty() => string.IsNullOrEmpty(ObjectId) || ObjectId == EmptyObjectId;
    }

    /// <summary>A variable or argument that a query found used.</summary>
    [Serializable]
    public class VariableReference
    {
    }

    /// <summary>Where in a workflow a query found a reference.</summary>
    [Serializable]
    public class LocationReference
    {
    }
}
