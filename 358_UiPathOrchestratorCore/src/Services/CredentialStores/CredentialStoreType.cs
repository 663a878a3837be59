namespace UiPath.Orchestrator.Core.Services.CredentialStores
{
    /// <summary>
    /// The kinds of credential store, stored by name.
    /// </summary>
    public enum CredentialStoreType
    {
        Database = 0,
        CyberArk = 1,
    }
}
