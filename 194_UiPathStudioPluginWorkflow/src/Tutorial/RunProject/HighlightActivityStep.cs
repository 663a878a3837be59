using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Tutorial.Services;
using UiPath.Studio.Tutorial.Shared.Models;
using UiPath.Studio.Tutorial.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Tutorial.Services.Model;

namespace UiPath.Studio.Plugin.Workflow.Tutorial.RunProject
{
    /// <summary>
    /// Base step that outlines the activities named in _activityIdRefs. Subclasses must set at
    /// least one id, because First and Last throw on an empty array.
    /// </summary>
    internal abstract class HighlightActivityStep : TutorialStepBase
    {
        protected readonly HighlightActivityBehavior _behavior;
        protected string[] _activityIdRefs = new string[0];
        private bool _foundTargets;

        protected HighlightActivityStep(HighlightActivityBehavior behavior, string stepId, string title, string message)
            : base(stepId, title, message)
        {
            this._behavior = behavior;
            this.CalloutPosition = CalloutPosition.Left;
        }

        public override IReadOnlyCollection<OverlayRegion> GetOverlayRegions()
        {
            // An activity has to be found on one pass before it is drawn on the next, so the
            // overlay appears one refresh late and stale bounds aren't shown.
            bool drawOverlay = this._foundTargets;
            this._foundTargets = false;

            var overlayRegions = new List<OverlayRegion>(this._activityIdRefs.Length);
            foreach (string activityRef in this._activityIdRefs)
            {
                FindActivityResult finder = this._behavior.FindActivity(activityRef);

                if (finder.Bounds.HasValue)
                {
                    this._foundTargets = true;
                    if (drawOverlay)
                    {
                        overlayRegions.Add(new OverlayRegion(finder.Bounds.Value));
                    }
                }
            }

            return overlayRegions;
        }
        public override bool NextCanExecute() => this._foundTargets;
        public override Task NextExecute()
        {
            base.CleanupAndComplete();
            return Task.CompletedTask;
        }
        public override bool PreviousCanExecute() => true;
        public override Task Start(ITutorialSessionState state)
        {
            this._behavior.TryScrollActivityIntoView(this._activityIdRefs.First(), true);
            return base.Start(state);
        }

        public override async Task Update()
        {
            // The last activity is scrolled first and the first one after, so the view ends up on
            // the first while the others stay nearby.
            if (!this._foundTargets)
            {
                // If we haven't found our target yet, let's try scrolling around a bit to make sure it isn't on-screen.
                // We scroll in reverse order because this part of our symbiotic relationship with whoever is opening this step.
                // ie: we shouldn't be opening this step if we aren't sure that the scroll-in-reverse will put us at our desired activity.
                this._behavior.TryScrollActivityIntoView(this._activityIdRefs.Last(), false);
                this._behavior.TryScrollActivityIntoView(this._activityIdRefs.First(), true);
            }

            await this._behavior.Update();
        }
    }
}
