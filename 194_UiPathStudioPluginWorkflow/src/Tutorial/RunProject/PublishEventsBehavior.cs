/*
 * Routes publish wizard events to the current tutorial step. Attach subscribes to cancel and
 * confirm: cancel aborts the step, and confirm completes it with a jump to the step whose id is
 * PublishComplete. Attaching again without a Detach in between subscribes the handlers a second
 * time, so each event would then be handled twice.
 */
using System;
using UiPath.Studio.ProjectPackager.Publish.Services.Interfaces;
using UiPath.Studio.Tutorial.Shared.Services;

namespace UiPath.Studio.Plugin.Workflow.Tutorial.RunProject
{
    internal sealed class PublishEventsBehavior
    {
        private readonly IPublishEventsService _publishEventsService;
        private TutorialStepBase _step;

        public PublishEventsBehavior(IPublishEventsService publishEventsService)
        {
            this._publishEventsService = publishEventsService;
        }

        public void Attach(TutorialStepBase step)
        {
            // Only one step is tracked. A later Attach replaces it, and Detach leaves it set.
            this._step = step;

            this._publishEventsService.PublishCanceled += OnPublishCanceled;
            this._publishEventsService.PublishConfirmed += OnPublishConfirmed;
        }

        public void Detach()
        {
            this._publishEventsService.PublishCanceled -= OnPublishCanceled;
            this._publishEventsService.PublishConfirmed -= OnPublishConfirmed;
        }

        private void OnPublishCanceled(object sender, EventArgs e)
        {
            this._step.TriggerAbort();
        }

        private void OnPublishConfirmed(object sender, EventArgs e)
        {
            // JumpToStep names the PublishCompleteStep id, so the tutorial continues there instead
            // of at the next step in order.
            this._step.CleanupAndComplete(new StepCompleteEventArgs { JumpToStep = "PublishComplete" });
        }
    }
}
