/*
 * Runs the tutorial step for the publish wizard's options page, highlighting the "publish to"
 * group and placing the callout to its left. Update re-reads the group's bounds each time. If the
 * group is not found, it selects the options page in the publish window. GetOverlayRegions then
 * builds the highlight from those cached bounds. Going back first selects the package properties
 * page and moves back only if that selection succeeds.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Tutorial.Shared.LocalizationResources;
using UiPath.Studio.Tutorial.Shared.Models;
using UiPath.Studio.Tutorial.Shared.Services;
using DesktopStrings = UiPath.Studio.App.Desktop.LocalizationResources.strings;

namespace UiPath.Studio.Plugin.Workflow.Tutorial.RunProject
{
    internal sealed class SelectPublishTargetStep : PublishStepBase
    {
        /// <summary>
        /// Both page IDs are localized captions, passed to TrySelectAutomationItemElement to select
        /// a wizard page.
        /// </summary>
        internal static readonly string PageId = DesktopStrings.PublishWizard_PublishOptionsPage_Caption;
        internal static readonly string PreviousPageId = DesktopStrings.PublishWizard_PackagePropertiesPage_Caption;
        /// <summary>
        /// Holds the last bounds read in Update. A null or empty value means the group was not
        /// found, and no highlight region is added.
        /// </summary>
        private System.Windows.Rect? _groupBounds;

        public SelectPublishTargetStep(ITutorialDriverService driverService, PublishEventsBehavior publishBehavior)
        : base(publishBehavior, driverService, "SelectPublishTarget", strings.PublishProject_PublishOptions_Title, strings.PublishProject_PublishOptions_Message)
        {
            CalloutPosition = CalloutPosition.Left;
        }

        public override IReadOnlyCollection<OverlayRegion> GetOverlayRegions()
        {
            var overlayRegions = new List<OverlayRegion>();
            AddPublishWindowRegion(overlayRegions, false);

            if (_groupBounds != null && !_groupBounds.Value.IsEmpty)
                overlayRegions.Add(new OverlayRegion(_groupBounds.Value)
                {
                    IsCalloutTarget = true,
                    IsHighlighted = true
                });
            return overlayRegions;
        }

        public override Task NextExecute()
        {
            // Completes without checking the wizard state; the result is always true.
            CleanupAndComplete();
            return Task.FromResult(true);
        }

        public override bool PreviousCanExecute()
        {
            return true;
        }

        public override Task PreviousExecute()
        {
            // If the previous page cannot be selected, the step stays where it is and returns
            // false.
            if (_driver.TrySelectAutomationItemElement(PreviousPageId, "PublishWindow"))
            {
                return base.PreviousExecute();
            }

            return Task.FromResult(false);
        }

        public override Task Update()
        {
            // Refreshed on each Update, so the highlight follows the group's current position.
            _groupBounds = _driver.GetAutomationElementBounds("Publish_PublishTo", "PublishWindow");
            if (_groupBounds == null || _groupBounds.Value.IsEmpty)
            {
                // The bounds stay empty for this pass and are picked up on a later Update once the
                // page shows.
                _driver.TrySelectAutomationItemElement(PageId, "PublishWindow");
            }

            return base.Update();
        }
    }
}
