/*
 * Tree node for coverage results, carrying a workflow path and its activity ids.
 */
using System.Collections.Generic;
using UiPath.Studio.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Interfaces
{
    internal interface ICoveredWorkflow : ITreeModel<ICoveredWorkflow>
    {
        string Path { get; }

        IEnumerable<string> ActivityIds { get; set; }
    }
}
