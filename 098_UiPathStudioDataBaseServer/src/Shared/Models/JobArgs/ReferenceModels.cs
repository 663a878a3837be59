using System;
using System.Collections.Generic;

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

        /// <summary>The activity's display name.</summary>
        public string DisplayName { get; set; }

        /// <summary>The display names of the activities that hold it, nearest first.</summary>
        public List<string> ParentNames { get; set; } = new List<string>();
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

    /// <summary>Asks for the activities of the workflows that refer to any of the objects.</summary>
    [Serializable]
    public class QueryObjectReferencesArgs
    {
        /// <summary>The objects' references (with their aliases).</summary>
        public string[] References { get; set; }

        public IReadOnlyCollection<string> Workflows { get; set; }
    }

    /// <summary>The object references found in one workflow (the invoker).</summary>
    [Serializable]
    public class QueryObjectReferencesResult
    {
        public string InvokerFileName { get; set; }

        public List<ObjectReference> References { get; set; }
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
