/*
 * An empty marker tag that implements IUnusedRegionTag and carries no data.
 */
using ActiproSoftware.Text.Tagging;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Classifiers
{
    public class UnusedRegionTag : IUnusedRegionTag
    {
        public UnusedRegionTag()
        {
        }
    }
}
