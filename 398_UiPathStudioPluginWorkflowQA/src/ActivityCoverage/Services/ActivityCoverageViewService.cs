/*
 * Toggles the coverage tool window by passing a viewer from the injected factory to the
 * tool-window service, together with a hidden flag. Both public calls share one private helper and
 * differ only in that flag.
 */
using System;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Views;

namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Services
{
    internal class ActivityCoverageViewService : IActivityCoverageViewService
    {
        private readonly Func<ActivityCoverageViewer> _coverageViewerFactory;
        private readonly IToolWindowService _toolWindowService;

        public ActivityCoverageViewService(Func<ActivityCoverageViewer> coverageViewerFactory, IToolWindowService toolWindowService)
        {
            _coverageViewerFactory = coverageViewerFactory;
            _toolWindowService = toolWindowService;
        }

        public void ShowActivityCoveragePanel()
        {
            SetCoveragePanelHiddenState(false);
        }

        public void HideActivityCoveragePanel()
        {
            SetCoveragePanelHiddenState(true);
        }

        private void SetCoveragePanelHiddenState(bool shouldHide)
        {
            // The factory is called on every toggle; whether it returns the same viewer each time
            // depends on how it was registered.
            _toolWindowService.SetToolWindowHiddenState(_coverageViewerFactory(), shouldHide);
        }
    }
}
