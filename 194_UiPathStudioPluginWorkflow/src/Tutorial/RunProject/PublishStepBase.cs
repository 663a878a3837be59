/*
 * Base for steps that run inside the publish window. Start attaches the shared
 * PublishEventsBehavior to this step and Cleanup detaches it, so cancel and confirm events reach
 * whichever publish step is active. It also keeps the driver for subclasses and lets them add the
 * publish window's bounds as an overlay.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Tutorial.Shared.Models;
using UiPath.Studio.Tutorial.Shared.Services;

namespace UiPath.Studio.Plugin.Workflow.Tutorial.RunProject
{
    internal abstract class PublishStepBase : TutorialStepBase
    {
        protected readonly ITutorialDriverService _driver;
        private readonly PublishEventsBehavior _publishBehavior;

        protected PublishStepBase(PublishEventsBehavior publishBehavior, ITutorialDriverService driver, string stepId, string title, string message)
            : base(stepId, title, message)
        {
            this._publishBehavior = publishBehavior;
            this._driver = driver;
        }

        /// <summary>
        /// Next is always enabled; subclasses decide in NextExecute whether the step actually
        /// completes.
        /// </summary>
        public override bool NextCanExecute() => true;

        public override Task Start(ITutorialSessionState state)
        {
            _publishBehavior.Attach(this);
            return base.Start(state);
        }

        protected void AddPublishWindowRegion(List<OverlayRegion> regions, bool isCalloutTarget = false)
        {
            // If the publish window isn't found, nothing is added and the list is left unchanged.
            var region = _driver.GetAutomationElementBounds("PublishWindow");
            if (region.HasValue)
            {
                regions.Add(new OverlayRegion(region.Value) { IsCalloutTarget = isCalloutTarget });
            }
        }

        protected override void Cleanup()
        {
            this._publishBehavior.Detach();
            base.Cleanup();
        }
    }
}
