/*
 * Declares the operations of a client for a hosted secure store. These cover setup and checks
 * (initialization, health, credentials), store info, configuration and available store types, and
 * keyed storage of plain string values and Credential objects under a context. Keyed storage
 * supports create, get, update and remove, plus context validation. Every member is asynchronous
 * except GetConfiguration and GetStoreInfo.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.Extensibility.Configuration;
using UiPath.Orchestrator.Extensibility.SecureStores;

namespace UiPath.Orchestrator.Core.Services.CredentialStoreHosts;

public interface IHostedSecureStoreClient
{
    Task InitializeClientsSecureStoreData();

    Task CheckHealth();

    Task CheckCredentials();

    Task<string> CreateCredentialsAsync(string context, string key, Credential value);

    Task<string> CreateValueAsync(string context, string key, string value);

    Task<IEnumerable<string>> GetAvailableCredentialStoreTypes();

    IEnumerable<ConfigurationEntry> GetConfiguration();

    Task<Credential> GetCredentialsAsync(string context, string key);

    SecureStoreInfo GetStoreInfo();

    Task<string> GetValueAsync(string context, string key);

    Task RemoveValueAsync(string context, string key);

    Task<string> UpdateCredentialsAsync(string context, string key, string oldAugumentedKey, Credential value);

    Task<string> UpdateValueAsync(string context, string key, string oldAugumentedKey, string value);

    Task ValidateContextAsync(string context);
}
