/*
 * A tutorial step that points the user at the Publish ribbon button and completes once a publish
 * starts executing. Update reads the bounds of the "Ribbon_Publish" automation element on each
 * call. When that element is missing or empty, it switches to the Home tab so a later Update can
 * find the button. GetOverlayRegions turns the stored bounds into a highlighted callout. Start
 * subscribes to PublishExecuting and Cleanup unsubscribes; the handler calls CleanupAndComplete.
 * Next runs the ribbon's publish command with Release output, gated by that command's CanExecute.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Publish.Services;
using UiPath.Studio.ProjectPackager.Publish.Services.Interfaces;
using UiPath.Studio.Tutorial.Shared.LocalizationResources;
using UiPath.Studio.Tutorial.Shared.Models;
using UiPath.Studio.Tutorial.Shared.Services;

namespace UiPath.Studio.Shell.Tutorial.RunProject
{
    internal sealed class OpenPublishStep : TutorialStepBase
    {
        private readonly ITutorialDriverService _driver;
        private readonly IToolWindowService _toolWindowService;
        private readonly IPublishEventsService _publishEventsService;
        private readonly IPublishRibbonService _publishRibbonService;

        /// <summary>
        /// Stays null until the first Update and then holds the latest read, which may be null or
        /// an empty Rect.
        /// </summary>
        private Rect? _publishBounds;

        public OpenPublishStep(ITutorialDriverService driverService, IToolWindowService toolWindowService, IPublishRibbonService publishRibbonService, IPublishEventsService publishEventsService)
            : base("OpenPublish", strings.PublishProject_OpenPublish_Title, strings.PublishProject_OpenPublish_Message)
        {
            _driver = driverService;
            _toolWindowService = toolWindowService;
            _publishRibbonService = publishRibbonService;
            _publishEventsService = publishEventsService;
        }

        public override IReadOnlyCollection<OverlayRegion> GetOverlayRegions()
        {
            var result = new List<OverlayRegion>();

            // Returns an empty list before the first Update or while the button is not found, so
            // nothing is highlighted.
            if (_publishBounds.HasValue)
                if (!_publishBounds.Value.IsEmpty)
                    result.Add(new OverlayRegion(_publishBounds.Value) {IsCalloutTarget = true, IsHighlighted = true});

            return result;
        }

        public override bool NextCanExecute()
        {
            return _publishRibbonService.PublishCommand.CanExecute(Studio.Contracts.Publish.PublishOutputType.Release);
        }

        public override Task NextExecute()
        {
            _publishRibbonService.PublishCommand.Execute(Studio.Contracts.Publish.PublishOutputType.Release);

            return Task.CompletedTask;
        }

        public override Task Start(ITutorialSessionState state)
        {
            // The subscription must be released in Cleanup; otherwise this step would keep
            // completing on later publishes.
            _publishEventsService.PublishExecuting += OnPublishExecuting;

            return base.Start(state);
        }

        protected override void Cleanup()
        {
            _publishEventsService.PublishExecuting -= OnPublishExecuting;

            base.Cleanup();
        }

        /// <summary>
        /// Completes the step as soon as a publish starts, without waiting for it to finish.
        /// </summary>
        private void OnPublishExecuting(object sender, EventArgs e)
        {
            CleanupAndComplete();
        }

        public override Task Update()
        {
            _publishBounds = _driver.GetAutomationElementBounds("Ribbon_Publish");

            if (!_publishBounds.HasValue || _publishBounds.Value.IsEmpty)
            {
                _toolWindowService.SwitchTab(KnownTabs.Home);
            }

            return base.Update();
        }
    }
}
