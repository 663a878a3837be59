/*
 * An SSH key-file login with a SecureString passphrase and private and public key paths, which can
 * copy its values from another instance.
 */
using System.Security;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    public interface ISshKeyFileLogin : ILogin, ICopyFrom<ISshKeyFileLogin>
    {
        SecureString PassPhrase { get; }
        string PrivateKeyPath { get; }
        string PublicKeyPath { get; }
    }
}
