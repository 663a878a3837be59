using System.Collections.Concurrent;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.Credentials
{
    /// <summary>
    /// The store of the credentials that the source control dialogs remember, by target (a
    /// repository address, or a private key's path for its passphrase). The shared registry
    /// registers it for the providers.
    /// </summary>
    public interface ICredentialsManagerService
    {
        /// <summary>The credentials stored for the target, or null.</summary>
        IUserPasswordLogin Load(string target);

        /// <summary>Stores a copy of the credentials for the target, replacing what was there.</summary>
        void Save(string target, IUserPasswordLogin login);
    }

    /// <summary>
    /// Keeps the credentials for the life of the process (the studio's own credential vault is
    /// the host's).
    /// </summary>
    public class CredentialsManagerService : ICredentialsManagerService
    {
        private static readonly ConcurrentDictionary<string, IUserPasswordLogin> Store = new ConcurrentDictionary<string, IUserPasswordLogin>();

        public IUserPasswordLogin Load(string target)
        {
            return target != null && Store.TryGetValue(target, out var login) ? login : null;
        }

        public void Save(string target, IUserPasswordLogin login)
        {
            Store[target] = new UserPasswordLogin { User = login.User, Password = login.Password };
        }
    }
}
