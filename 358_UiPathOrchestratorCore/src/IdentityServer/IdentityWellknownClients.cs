namespace UiPath.Orchestrator.Core.IdentityServer
{
    /// <summary>
    /// Names of the identity service's clients that the orchestrator uses (the same as the identity
    /// service's well-known client names).
    /// </summary>
    public static class IdentityWellknownClients
    {
        public const string OrchestratorRopc = "Orchestrator.Ropc";
    }
}
