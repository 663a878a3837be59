/*
 * Wizard step just before publishing. It outlines the publish window and highlights its finish
 * button as the callout target. Next invokes that button through UI automation. Previous first
 * selects the publish-options page in the wizard and only then moves the tutorial back. Publish
 * cancel or confirm events, hooked in PublishStepBase, can also end this step.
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
    internal sealed class PressPublishStep : PublishStepBase
    {
        private static readonly string PreviousPageId = App.Desktop.LocalizationResources.strings.PublishWizard_PublishOptionsPage_Caption;

        public PressPublishStep(ITutorialDriverService driverService, PublishEventsBehavior publishBehavior)
            : base(publishBehavior, driverService, "PressPublish", TutorialStrings.PublishProject_PressPublish_Title, TutorialStrings.PublishProject_PressPublish_Message)
        {
            this.CalloutPosition = CalloutPosition.Bottom;
        }

        public override IReadOnlyCollection<OverlayRegion> GetOverlayRegions()
        {
            var overlayRegions = new List<OverlayRegion>();
            this.AddPublishWindowRegion(overlayRegions);

            // The button is searched for inside the publish window only.
            var region = this._driver.GetAutomationElementBounds("PART_FinishButton", "PublishWindow");
            if (region.HasValue)
            {
                // Highlight the finish button.
                overlayRegions.Add(new OverlayRegion(region.Value) { IsCalloutTarget = true, IsHighlighted = true });
            }

            return overlayRegions;
        }

        public override Task NextExecute()
        {
            // If the button can't be invoked, the step stays active, though the task still reports
            // true.
            if (_driver.TryInvokeAutomationElement("PART_FinishButton", "PublishWindow"))
            {
                base.CleanupAndComplete();
            }

            return Task.FromResult(true);
        }
        public override bool PreviousCanExecute() => true;
        public override Task PreviousExecute()
        {
            // The tutorial goes back only after the wizard itself has changed page, keeping the
            // two aligned. Otherwise the task carries false and the step stays.
            if (_driver.TrySelectAutomationItemElement(PreviousPageId, "PublishWindow"))
            {
                return base.PreviousExecute();
            }

            return Task.FromResult(false);
        }
    }
}
