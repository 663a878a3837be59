/*
 * Lookup key for a credential: Identifier for the database provider, and the user and machine
 * names for CyberArk.
 */
namespace UiPath.Core.Services.CredentialProviders
{
    public class VaultParameters
    {
        public long Identifier { get; set; }
        public string UserName { get; set; }
        public string MachineName { get; set; }
    }
}
