namespace UiPath.Orchestrator.Core.Services.CredentialStores
{
    public static class CredentialStoresConstants
    {
        /// <summary>
        /// The name of the store that keeps credentials in the orchestrator's own database, which
        /// every tenant gets.
        /// </summary>
        public const string DefaultDatabaseStoreName = "Orchestrator Database";
    }
}
