namespace UiPath.Orchestrator.Core.Services.CredentialStores
{
    /// <summary>
    /// Where a vault-backed credential store finds its credentials (stored as JSON with the store).
    /// </summary>
    public class CyberArkAdditionalConfiguration
    {
        public string Safe { get; set; }

        public string Folder { get; set; }

        public string ApplicationId { get; set; }
    }
}
