/*
 * Shared constants naming notification topics and the SignalR hub used for messaging. Changing a
 * value changes the name used by every sender and receiver that refers to it.
 */
namespace UiPath.Orchestrator.Application;

public static class Globals
{
    public const string ConfigNotificationTopic = "UiPathServer-Configuration";
    public const string ProcessUpdateTopic = "UiPathServer-ProcessUpdate";
    public const string LoggingTopic = "UiPathServer-Logging";

    public const string NotificationHub = "SignalrEventHub";

    public const string AggregatedAgentStatusTopic = "AggregatedAgentStatus";
    public const string ProcessStatusTopic = "ProcessStatus";
    public const string AgentStatusTopic = "AgentStatus";
}
