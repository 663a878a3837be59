using System;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.Plugin.Workflow.Shared.FindReferences.Models;

namespace UiPath.Studio.ObjectBrowser.Services.FindReferences
{
    /// <summary>
    /// An activity found by the object references query; the activity is the one the reference was found in.
    /// </summary>
    [Serializable]
    public class FindActivityWithReferenceResult : ReferenceResult, IFindActivityWithReferenceResult
    {
        public ObjectReference ObjectReference { get; set; }

        public ActivityReference Activity => ObjectReference?.Activity;

        public string Description { get; set; }

        public string FilePath { get; set; }

        public string Name { get; set; }
    }
}
