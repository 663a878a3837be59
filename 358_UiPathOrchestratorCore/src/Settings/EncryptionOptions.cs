namespace UiPath.Orchestrator.Core.Settings
{
    /// <summary>
    /// Where the tenants' encryption keys are stored: in the database, else in the key vault.
    /// </summary>
    public class EncryptionOptions
    {
        public bool DatabaseStorageEnabled { get; set; }
    }
}
