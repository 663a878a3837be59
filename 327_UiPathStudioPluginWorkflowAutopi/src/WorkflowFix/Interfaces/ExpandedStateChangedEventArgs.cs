/*
 * Event data that carries only an expanded-or-collapsed flag, fixed at construction.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Interfaces
{
    internal class ExpandedStateChangedEventArgs : EventArgs
    {
        public bool IsExpanded { get; }

        public ExpandedStateChangedEventArgs(bool isExpanded)
        {
            IsExpanded = isExpanded;
        }
    }
}
