using System.Security;

namespace UiPath.Models
{
    /// <summary>
    /// Who a job logs on as, and with what.
    /// </summary>
    public interface IUserCredential
    {
        UserIdentity User { get; }
    }

    public sealed class PasswordCredential : IUserCredential
    {
        public PasswordCredential(UserIdentity user, SecureString password)
        {
            User = user;
            Password = password;
        }

        public UserIdentity User { get; }
        public SecureString Password { get; }
    }

    public sealed class SmartcardCredential : IUserCredential
    {
        public SmartcardCredential(UserIdentity user, CredentialType credentialType, SecureString pin)
        {
            User = user;
            CredentialType = credentialType;
            Pin = pin;
        }

        public UserIdentity User { get; }
        public CredentialType CredentialType { get; }
        public SecureString Pin { get; }
    }

    /// <summary>
    /// The reader, card, key container and provider of a smart-card logon; an empty provider
    /// name is filled from the credential type.
    /// </summary>
    public sealed class SmartcardSettings
    {
        public string ReaderName { get; set; }
        public string CardName { get; set; }
        public string ContainerName { get; set; }
        public string CspName { get; set; }
    }

    /// <summary>
    /// How a job's session is opened: at the console (through the credential provider or the
    /// custom logon screen) or over Remote Desktop, elevated or not, and its display.
    /// </summary>
    public sealed class SessionSettings
    {
        public bool LoginToConsole { get; set; }
        public bool UseCredentialProvider { get; set; }
        public bool RunElevated { get; set; }
        public int ResolutionWidth { get; set; }
        public int ResolutionHeight { get; set; }
        public int ResolutionDepth { get; set; }
        public bool FontSmoothing { get; set; }
        public SmartcardSettings SmartcardSettings { get; set; } = new SmartcardSettings();
    }
}

namespace UiPath.Service.Core
{
    using UiPath.Models;

    /// <summary>
    /// A user already logged on, handed in with the identity to run as.
    /// </summary>
    public sealed class IdentityCredential : IUserCredential
    {
        public IdentityCredential(ImpersonableIdentity identity)
        {
            Identity = identity;
        }

        public ImpersonableIdentity Identity { get; set; }
        public UserIdentity User => Identity.User;
    }
}
