/*
 * Reference search result that points to an activity through an ActivityReference.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.Plugin.Workflow.Shared.FindReferences.Models
{
    public interface IActivityReferenceResult : IReferenceResult
    {
        ActivityReference Activity { get; }
    }
}
