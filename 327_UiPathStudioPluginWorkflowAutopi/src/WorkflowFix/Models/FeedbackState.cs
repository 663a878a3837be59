/*
 * Feedback states: no feedback given, liked, or disliked.
 */
namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Models;

internal enum FeedbackState
{
    NoFeedback,
    Liked,
    Disliked
}
