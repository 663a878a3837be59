/*
 * Tutorial step for the publish wizard's package-info page. It outlines the publish window as the
 * callout target. When the user presses Next, it moves the wizard to the publish-options page
 * before completing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.ProjectPackager.Publish.Services.Interfaces;
using UiPath.Studio.Tutorial.Shared.Models;
using UiPath.Studio.Tutorial.Shared.Services;
using TutorialStrings = UiPath.Studio.Tutorial.Shared.LocalizationResources.strings;

namespace UiPath.Studio.Plugin.Workflow.Tutorial.RunProject
{
    internal sealed class EditPublishPackageInfoStep : PublishStepBase
    {
        /// <summary>
        /// This is a localized caption, so the match follows the current UI language.
        /// PressPublishStep uses the same caption to go back to this page.
        /// </summary>
        internal static readonly string NextPageId = App.Desktop.LocalizationResources.strings.PublishWizard_PublishOptionsPage_Caption;

        public EditPublishPackageInfoStep(ITutorialDriverService driverService, PublishEventsBehavior publishBehavior)
            : base(publishBehavior, driverService, "EditPackageInfo", TutorialStrings.PublishProject_ProjectInfo_Title, TutorialStrings.PublishProject_ProjectInfo_Message)
        {
            this.CalloutPosition = CalloutPosition.Right;
        }

        public override IReadOnlyCollection<OverlayRegion> GetOverlayRegions()
        {
            var overlayRegions = new List<OverlayRegion>();
            this.AddPublishWindowRegion(overlayRegions, true);

            return overlayRegions;
        }

        public override Task NextExecute()
        {
            // The step completes only if the page item was found and selected inside the publish
            // window. Otherwise the step stays active, yet the returned task still carries true.
            if (_driver.TrySelectAutomationItemElement(NextPageId, "PublishWindow"))
            {
                base.CleanupAndComplete();
            }

            return Task.FromResult(true);
        }
    }
}
