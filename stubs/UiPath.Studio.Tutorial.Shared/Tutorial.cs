// Stand-in for the studio's tutorial library: a tutorial is a run of named steps; the host starts a
// step with the session's state, refreshes it (Update) while it is shown, draws its overlay regions
// (the highlighted areas, one of which the callout points at), and moves on when the step completes
// or aborts. Step texts are the host's resources: here each text is its own key.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Tutorial.Shared.Models;

namespace UiPath.Studio.Tutorial.Shared
{
    /// <summary>Whether the studio's tutorials are on for the profile (its "Tutorial" flag).</summary>
    public static class FeatureCheck
    {
        public const string TutorialFlag = "Tutorial";

        public static bool HasTutorial(IProfile profile) => profile?.GetFlag(TutorialFlag) == true;
    }
}

namespace UiPath.Studio.Tutorial.Shared.Models
{
    /// <summary>Where the step's callout sits beside its target.</summary>
    public enum CalloutPosition
    {
        Left,
        Right,
        Top,
        Bottom
    }

    /// <summary>An area of the screen that the overlay leaves visible (highlighted), or that the callout points at.</summary>
    public class OverlayRegion
    {
        public OverlayRegion(Rect bounds)
        {
            Bounds = bounds;
        }

        public Rect Bounds { get; }

        public bool IsHighlighted { get; set; }

        public bool IsCalloutTarget { get; set; }
    }
}

namespace UiPath.Studio.Tutorial.Shared.Services
{
    /// <summary>What the steps of one tutorial run share (the project's folder, values a step found).</summary>
    public interface ITutorialSessionState
    {
        IDictionary<string, object> PropertyBag { get; }
    }

    /// <summary>How a step ended: the step that the tutorial goes on with (null: the next one).</summary>
    public class StepCompleteEventArgs : EventArgs
    {
        public string JumpToStep { get; set; }
    }

    public abstract class TutorialStepBase
    {
        protected TutorialStepBase(string stepId, string title, string message)
        {
            StepId = stepId;
            Title = title;
            Message = message;
        }

        public string StepId { get; }

        public string Title { get; protected set; }

        public string Message { get; protected set; }

        /// <summary>The text of the next button; null for the host's default.</summary>
        public string NextLabel { get; protected set; }

        public bool HasPrevious { get; protected set; } = true;

        public CalloutPosition CalloutPosition { get; protected set; } = CalloutPosition.Bottom;

        protected ITutorialSessionState State { get; private set; }

        public event EventHandler<StepCompleteEventArgs> Completed;

        public event EventHandler Aborted;

        public virtual IReadOnlyCollection<OverlayRegion> GetOverlayRegions() => Array.Empty<OverlayRegion>();

        public virtual Task Start(ITutorialSessionState state)
        {
            State = state;
            return Task.CompletedTask;
        }

        /// <summary>Called while the step is shown, to refresh what it outlines.</summary>
        public virtual Task Update() => Task.CompletedTask;

        public virtual bool NextCanExecute() => true;

        public virtual Task NextExecute()
        {
            CleanupAndComplete();
            return Task.CompletedTask;
        }

        public virtual bool PreviousCanExecute() => HasPrevious;

        public virtual Task PreviousExecute()
        {
            Cleanup();
            return Task.CompletedTask;
        }

        /// <summary>Releases what the step subscribed to when it started.</summary>
        protected virtual void Cleanup()
        {
        }

        /// <summary>Ends the step; the tutorial goes on with the step the arguments name, else the next one.</summary>
        public void CleanupAndComplete(StepCompleteEventArgs args = null)
        {
            Cleanup();
            Completed?.Invoke(this, args ?? new StepCompleteEventArgs());
        }

        public void TriggerAbort()
        {
            Cleanup();
            Aborted?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The tutorial host's registry: tutorial content names its steps, each made by its factory.</summary>
    public interface ITutorialService
    {
        void RegisterStep(string stepName, Func<TutorialStepBase> stepFactory);
    }

    /// <summary>Finds the studio's UI elements by automation id (within the window of the second id, when given).</summary>
    public interface ITutorialDriverService
    {
        /// <summary>The element's bounds on screen; null when it is not shown.</summary>
        Rect? GetAutomationElementBounds(string automationId, string windowAutomationId = null);

        /// <summary>The bounds of the named child of the element.</summary>
        Rect? GetAutomationElementChildBounds(string childName, string automationId);

        /// <summary>Invokes the element (a button press); false when it was not found.</summary>
        bool TryInvokeAutomationElement(string automationId, string windowAutomationId = null);

        /// <summary>Selects the element (a tab or a wizard page); false when it was not found.</summary>
        bool TrySelectAutomationItemElement(string automationId, string windowAutomationId = null);
    }
}
