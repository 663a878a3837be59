using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Configuration;

namespace UiPath.Orchestrator.Security.IdentityProvider
{
    /// <summary>
    /// The internal identity provider's settings (see <see cref="ConfigureIdentityProviderSettings"/>).
    /// </summary>
    public class IdentityProviderSettings
    {
        public bool Enabled { get; set; }
        public string Authority { get; set; }
        public string Version { get; set; }
        public string CurrentTokenThumbprint { get; set; }
        public string PreviousThumbprint { get; set; }
        public string SigningCertificate { get; set; }
        public StoreLocation StoreLocation { get; set; }
        public string[] ValidScopes { get; set; }
        public IConfigurationSection ClientApplications { get; set; }
    }
}
