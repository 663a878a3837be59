/*
 * Shows a test case as a child of a workflow in the coverage tree, reusing the workflow node's
 * coverage counting, confidence levels and open-on-execute behaviour and changing only the icon
 * key.
 */
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Models;
using UiPath.Studio.App.Desktop.Commands;

namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.ViewModels
{
    internal class CoveringTestCaseViewModel : CoveredWorkflowViewModel
    {
        /// <summary>
        /// Read by the base constructor when it loads the node's icon.
        /// </summary>
        protected override string IconUri { get; } = "TestCasePublishableIcon";

        public CoveringTestCaseViewModel(CoveredWorkflowViewModel parent,
            CoveredWorkflow item,
            IResourceIconsService resourceIconsService,
            IOpenCloseCommandsService openCloseCommandsService)
            : base(parent, item, resourceIconsService, openCloseCommandsService)
        {
        }
    }
}
