/*
 * Default long-polling timings: each poll lasts 88 seconds, give or take up to 10, with a
 * keep-alive every 10 seconds.
 */
namespace UiPath.Orchestrator.Web.SignalR.BackwardsCompatibility;

public class AspNetSignalRCompatibilityOptions
{
    public TimeSpan LongPollingTimeout { get; set; }
        = TimeSpan.FromSeconds(88);

    public TimeSpan KeepAliveTimeout { get; set; }
        = TimeSpan.FromSeconds(10);

    public TimeSpan LongPollingTimeoutDeviation { get; set; }
        = TimeSpan.FromSeconds(10);
}
