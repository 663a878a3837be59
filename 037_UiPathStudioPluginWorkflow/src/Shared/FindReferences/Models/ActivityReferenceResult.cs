/*
 * A serializable find-references result that adds the matched activity to the base reference
 * result.
 */
using System;
using UiPath.Studio.Contracts;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.Plugin.Workflow.Shared.FindReferences.Models
{
    [Serializable]
    public class ActivityReferenceResult : ReferenceResult, IActivityReferenceResult
    {
        public ActivityReference Activity { get; set; }
    }
}
