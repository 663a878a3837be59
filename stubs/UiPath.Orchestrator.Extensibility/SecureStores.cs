// Stand-in for the orchestrator's plug-in contracts library: what a secure store plug-in
// implements, the credential it keeps and the description it gives of itself.
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.Extensibility.Configuration;

namespace UiPath.Orchestrator.Extensibility.SecureStores
{
    public interface ISecureStore
    {
        /// <summary>
        /// Hands the store its settings (the host's, with the store's prefix taken off).
        /// </summary>
        void Initialize(Dictionary<string, string> hostSettings);

        IEnumerable<ConfigurationEntry> GetConfiguration();

        SecureStoreInfo GetStoreInfo();

        Task ValidateContextAsync(string context);

        Task<string> GetValueAsync(string context, string key);

        Task<Credential> GetCredentialsAsync(string context, string key);

        /// <summary>
        /// The create and update calls return the key under which the store keeps the entry.
        /// </summary>
        Task<string> CreateValueAsync(string context, string key, string value);

        Task<string> CreateCredentialsAsync(string context, string key, Credential value);

        Task<string> UpdateValueAsync(string context, string key, string oldAugumentedKey, string value);

        Task<string> UpdateCredentialsAsync(string context, string key, string oldAugumentedKey, Credential value);

        Task RemoveValueAsync(string context, string key);
    }

    public class Credential
    {
        public string Username { get; set; }

        public string Password { get; set; }
    }

    public class SecureStoreInfo
    {
        public string Identifier { get; set; }

        public bool IsReadOnly { get; set; }
    }
}
