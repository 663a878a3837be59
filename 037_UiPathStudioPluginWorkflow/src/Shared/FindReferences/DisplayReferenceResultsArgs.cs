using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Shared.FindReferences.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Shared.FindReferences
{
    /// <summary>
    /// A query's results for the references panel: the header, the groups of results and what
    /// opens a result at its source.
    /// </summary>
    public class DisplayReferenceResultsArgs
    {
        public IActivityReferenceNavigator Navigator { get; set; }

        public RequestInfo RequestInfo { get; set; }

        public List<GroupReferenceResults> Results { get; set; }
    }
}
