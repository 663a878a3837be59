/*
 * Enumerates four stages of an AI request: requesting, parsing, consuming, validating.
 */
namespace UiPath.Studio.Plugin.Workflow.Analytics;

internal enum AiRequestStep
{
    Requesting,
    Parsing,
    Consuming,
    Validating
}
