using System.Security;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    /// <summary>
    /// Represents the credentials that can be used to login to a service that requires a pem-encoded rsa key combo
    /// </summary>
    public class SshPemRsaFileLogin : ISshKeyFileLogin
    {
        /// <summary>Passphrase of the private key</summary>
        public SecureString? PassPhrase { get; set; }

        /// <summary>Full path of the private key</summary>
        public string? PrivateKeyPath { get; set; }

        /// <summary>Full path of the public key</summary>
        public string? PublicKeyPath { get; set; }

        /// <summary>
        /// Copies references only: the passphrase SecureString is shared with the source, not
        /// duplicated.
        /// </summary>
        public void CopyFrom(ISshKeyFileLogin other)
        {
            PrivateKeyPath = other.PrivateKeyPath;
            PublicKeyPath = other.PublicKeyPath;
            PassPhrase = other.PassPhrase;
        }
    }
}
