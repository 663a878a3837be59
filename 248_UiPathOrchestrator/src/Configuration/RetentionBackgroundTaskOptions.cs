/*
 * Declares an options type that holds no settings and has only a parameterless constructor.
 */
namespace UiPath.Orchestrator.Configuration;

internal class RetentionBackgroundTaskOptions
{
    public RetentionBackgroundTaskOptions() { }
}
