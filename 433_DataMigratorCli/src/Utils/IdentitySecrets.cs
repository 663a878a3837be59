namespace DataMigrator.Cli.Utils
{
    /// <summary>
    /// Secrets of the identity service kept in the seed secrets file: the key that the web
    /// configuration gets as its identity encryption key.
    /// </summary>
    public class IdentitySecrets
    {
        public string EncryptionKey { get; set; }
    }
}
