/*
 * Tutorial step that points at the Value category of the GetText activity in the property
 * inspector. GetOverlayRegions records whether the inspector is on screen and highlights the
 * category row, which it finds by asking HighlightActivityBehavior for the property's category.
 * Update makes the Properties tool window visible when the last pass did not find the inspector,
 * then scrolls to and selects the activity. Next is enabled only while the most recent overlay
 * pass saw the inspector.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Tutorial.Shared.Models;
using UiPath.Studio.Tutorial.Shared.Services;
using TutorialStrings = UiPath.Studio.Tutorial.Shared.LocalizationResources.strings;

namespace UiPath.Studio.Plugin.Workflow.Tutorial.RunProject
{
    internal class GetTextPropertiesStep : TutorialStepBase
    {
        /// <summary>
        /// Name of the activity property whose category attribute decides which inspector row is
        /// highlighted.
        /// </summary>
        internal const string CategoryProperty = "Value";

        private readonly HighlightActivityBehavior _behavior;
        private readonly ITutorialDriverService _driver;
        private readonly IToolWindowService _toolWindowService;
        /// <summary>
        /// Written by every GetOverlayRegions call and read by NextCanExecute and
        /// EnsurePropertyGridVisible, so both act on the result of the last overlay pass.
        /// </summary>
        private bool _foundPropertyGrid;

        public GetTextPropertiesStep(HighlightActivityBehavior behavior,
            ITutorialDriverService driver,
            IToolWindowService toolWindowService)
            : base("GetTextProperties", TutorialStrings.RunProject_GetTextProperties_Title, TutorialStrings.RunProject_GetTextProperties_Message)
        {
            this._behavior = behavior;
            this._driver = driver;
            this._toolWindowService = toolWindowService;
            this.CalloutPosition = CalloutPosition.Left;
        }

        public override IReadOnlyCollection<OverlayRegion> GetOverlayRegions()
        {
            var overlayRegions = new List<OverlayRegion>();

            // Reset first so that an inspector that has since closed disables Next again.
            _foundPropertyGrid = false;

            var region = _driver.GetAutomationElementBounds("PropertyInspector");
            if (region.HasValue)
            {
                _foundPropertyGrid = true;
            }

            // This is null when no workflow document is active, when the activity or property is
            // missing, or when the property has no category attribute. In any of those cases
            // nothing is highlighted.
            string category = this._behavior.GetActivityProperty("GetText", CategoryProperty)?.Category;
            if (category != null)
            {
                // Only the category child's bounds are drawn. The inspector bounds found above
                // serve solely to set the flag.
                region = _driver.GetAutomationElementChildBounds(category, "PropertyInspector");
                if (region.HasValue)
                {
                    overlayRegions.Add(new OverlayRegion(region.Value) { IsHighlighted = true });
                }
            }

            return overlayRegions;
        }

        public override bool NextCanExecute() => this._foundPropertyGrid;

        public override Task NextExecute()
        {
            base.CleanupAndComplete(null);
            return Task.CompletedTask;
        }

        public override bool PreviousCanExecute() => true;
        public override Task Update()
        {
            // Relies on the flag from the previous overlay pass, so the window is forced visible
            // only after a pass failed to find the inspector.
            this.EnsurePropertyGridVisible();
            this._behavior.TryScrollActivityIntoView("GetText", true);
            return base.Update();
        }

        private void EnsurePropertyGridVisible()
        {
            if (_foundPropertyGrid)
            {
                // We're already visible, don't need to do anything.
                return;
            }

            var window = GetPropertiesWindow();
            if (window == null)
            {
                return;
            }

            this._toolWindowService.SetToolWindowHiddenState(window, false);
            window.Focus();
        }

        /// <summary>
        /// Looks up the tool window by its localized display name. It returns null when none
        /// matches, in which case EnsurePropertyGridVisible does nothing.
        /// </summary>
        private IToolWindow GetPropertiesWindow() =>
            this._toolWindowService.Tools
                .FirstOrDefault(t => t.DisplayName == LocalizationResources.strings.PropertiesToolWindow_DisplayName);
    }
}
