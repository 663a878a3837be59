/*
 * Final publish step. It waits for the message box shown after publishing, points the callout at
 * it, and finishes when the box is closed, when Next presses its OK button, or when
 * PublishCompleted fires. Update polls the box's bounds on each cycle, and GetOverlayRegions draws
 * whatever the last Update found. The PublishCompleted handler is subscribed in Start and removed
 * in Cleanup.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.ProjectPackager.Publish.Services.Interfaces;
using UiPath.Studio.Tutorial.Shared.Models;
using UiPath.Studio.Tutorial.Shared.Services;
using TutorialStrings = UiPath.Studio.Tutorial.Shared.LocalizationResources.strings;

namespace UiPath.Studio.Plugin.Workflow.Tutorial.RunProject
{
    internal sealed class PublishCompleteStep : TutorialStepBase
    {
        private readonly IPublishEventsService _publishEventsService;
        private readonly ITutorialDriverService _driver;

        /// <summary>
        /// Latches to true once the box has been seen, so a later miss means the box was closed
        /// rather than never shown.
        /// </summary>
        private bool _foundMessaboxPreviously = false;
        /// <summary>
        /// Refreshed by each Update; while it is null, no overlay is drawn.
        /// </summary>
        private Rect? _messageBoxBounds;

        public PublishCompleteStep(ITutorialDriverService driverService, IPublishEventsService publishEventsService)
            : base("PublishComplete", TutorialStrings.PublishProject_PublishComplete_Title, TutorialStrings.PublishProject_PublishComplete_Message)
        {
            this._driver = driverService;
            this._publishEventsService = publishEventsService;

            this.CalloutPosition = CalloutPosition.Right;
            this.HasPrevious = false;
            this.NextLabel = TutorialStrings.PublishProject_PublishComplete_NextLabel;
        }

        public override IReadOnlyCollection<OverlayRegion> GetOverlayRegions()
        {
            var overlayRegions = new List<OverlayRegion>(1);

            if (_messageBoxBounds.HasValue)
            {
                overlayRegions.Add(new OverlayRegion(_messageBoxBounds.Value) { IsCalloutTarget = true });
            }

            return overlayRegions;
        }

        public override bool NextCanExecute() => true;
        public override Task NextExecute()
        {
            // Presses OK in the box through UI automation. The step completes only if that worked,
            // though the task reports true either way.
            if (_driver.TryInvokeAutomationElement("OkButtonId", "MessageBox_AutomationId"))
            {
                CleanupAndComplete();
            }

            return Task.FromResult(true);
        }

        public override Task Start(ITutorialSessionState state)
        {
            this._publishEventsService.PublishCompleted += this.OnPublishComplete;

            return base.Start(state);
        }

        public override Task Update()
        {
            // Example: one cycle finds the box and sets the flag. A later cycle finds nothing, so
            // the flag is true and the bounds are null, and the step completes.
            _messageBoxBounds = _driver.GetAutomationElementBounds("MessageBox_AutomationId");
            if (_messageBoxBounds.HasValue)
            {
                _foundMessaboxPreviously = true;
            }

            // If we previously found the box, but can't anymore, then we must have closed it.
            if (_foundMessaboxPreviously && !_messageBoxBounds.HasValue)
            {
                CleanupAndComplete();
            }

            return base.Update();
        }
        protected override void Cleanup()
        {
            // Unsubscribing keeps later PublishCompleted events from reaching this step after it
            // is done.
            this._publishEventsService.PublishCompleted -= this.OnPublishComplete;

            base.Cleanup();
        }

        /// <summary>
        /// Completes the step as soon as the publish service reports completion, whether or not the
        /// box has appeared yet.
        /// </summary>
        private void OnPublishComplete(object sender, PublishCompletedArgs e)
        {
            CleanupAndComplete();
        }
    }
}
