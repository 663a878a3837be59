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
