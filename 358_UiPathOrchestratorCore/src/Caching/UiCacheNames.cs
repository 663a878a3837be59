namespace UiPath.Orchestrator.Core.Caching
{
    /// <summary>
    /// Names of the orchestrator's caches; a {0} stands for the tenant id.
    /// </summary>
    public static class UiCacheNames
    {
        public const string HeartbeatCommands = "HeartbeatCommands-{0}";

        public const string Webhooks = "Webhooks-{0}";
    }
}
