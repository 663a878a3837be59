/*
 * Holds a debugger breakpoint placed on a workflow activity, with an optional condition, an
 * optional action expression, an optional expected hit count and whether execution continues after
 * the action. Invalidate detaches it from its activity, and Clone builds a new instance with the
 * same values, including the bookmark's Id, activity references, IsEnabled and ActivityName.
 */
using UiPath.Studio.Contracts.Interfaces;
using System;
using Newtonsoft.Json;
using UiPath.Studio.Plugin.Workflow.Shared.Debugger.Bookmarks.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Models
{
    [Serializable]
    public class Breakpoint : WorkflowBookmark, ICloneable<Breakpoint>
    {
        public string ConditionalExpression { get; set; }

        public string ActionExpression { get; set; }

        public int? ExpectedHitCounter { get; set; }

        [JsonIgnore]
        public bool HasCondition => !string.IsNullOrEmpty(this.ConditionalExpression);

        [JsonIgnore]
        public bool HasAction => !string.IsNullOrEmpty(this.ActionExpression);

        public bool ShouldContinueAfterAction { get; set; }

        public void Invalidate()
        {
            // Clearing both the reference and the id detaches the breakpoint from its activity
            // while its expressions and settings stay in place.
            ActivityIdRef = null;
            ActivityId = null;
        }

        public Breakpoint Clone()
        {
            return new Breakpoint
            {
                Id = Id,
                ActivityIdRef = ActivityIdRef,
                ActivityId = ActivityId,
                ConditionalExpression = ConditionalExpression,
                ActionExpression = ActionExpression,
                ExpectedHitCounter = ExpectedHitCounter,
                ShouldContinueAfterAction = ShouldContinueAfterAction,
                IsEnabled = IsEnabled,
                ActivityName = ActivityName
            };
        }
    }
}
