/*
 * Byte-backed states of a fix suggestion, from loading through to the outcome of applying it.
 */
namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Models;

internal enum SuggestionState : byte
{
    NotLoaded,
    Loading,
    Loaded,
    NotAvailable,
    Applied,
    FailedToApply,
}
