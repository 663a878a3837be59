using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.Plugin.Workflow.Shared.FindReferences.Models;

namespace UiPath.Studio.ObjectBrowser.Services.FindReferences
{
    /// <summary>
    /// An activity found to refer to an object of the library (or to support library content).
    /// </summary>
    public interface IFindActivityWithReferenceResult : IActivityReferenceResult
    {
        ObjectReference ObjectReference { get; }

        /// <summary>The activity's place in the workflow (its parents' tree path).</summary>
        string Description { get; }

        string FilePath { get; }

        string Name { get; }
    }
}
