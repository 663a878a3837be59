/*
 * String constants naming the analytics actions for changing folder, refreshing and opening
 * Orchestrator.
 */
namespace UiPath.Studio.Orchestrator.Analytics
{
    public static class OrchestratorAnalyticsFriendlyName
    {
        public static string ChangeFolder => "ChangeFolder";

        public static string RefreshOrchestrator => "RefreshOrchestrator";

        public static string OpenOrchestrator => "OpenOrchestrator";
    }
}
