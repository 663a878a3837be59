using System;

namespace UiPath.Studio.Plugin.Workflow.Shared.FindReferences.Models
{
    /// <summary>
    /// Base of the serializable reference results, so that results can cross domain boundaries.
    /// </summary>
    [Serializable]
    public abstract class ReferenceResult : IReferenceResult
    {
    }
}
