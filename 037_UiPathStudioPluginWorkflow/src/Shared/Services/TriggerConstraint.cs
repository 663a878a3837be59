using System;
using System.Activities;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services
{
    /// <summary>
    /// A rule that a trigger activity must keep in its workflow: the check over the activity, and the
    /// message shown when it fails.
    /// </summary>
    public class TriggerConstraint
    {
        public string ErrorMessage { get; set; }

        public Func<Activity, bool> Constraint { get; set; }
    }
}
