/*
 * Distinguishes three kinds of AI request: expression, workflow and subworkflow.
 */
namespace UiPath.Studio.Plugin.Workflow.Analytics;

internal enum AiRequestType
{
    Expression,
    Workflow,
    Subworkflow
}
