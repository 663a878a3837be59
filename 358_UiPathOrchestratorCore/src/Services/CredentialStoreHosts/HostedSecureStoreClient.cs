/*
 * Wraps the credentials proxy web API for one credential store. InitializeClientsSecureStoreData
 * fetches the store's identifier, read-only flag and configuration entries and caches them. After
 * that, GetStoreInfo and GetConfiguration return the cached data. The create, get, update, remove
 * and validate methods each build a request from a context and key, send it under the cached store
 * identifier, and return the key, value or credential from the response. Because of this,
 * initialization must run before those calls; the factory runs it before handing out the client.
 * The health checks and the listing of store types do not use the cached data.
 */
using UiPath.Orchestrator.Core.Model.CredentialStore;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.Extensibility.Configuration;
using UiPath.Orchestrator.Extensibility.SecureStores;
using UiPath.OrchestratorCredentialsProxy.Web.Client.Current;
using UiPath.OrchestratorCredentialsProxy.Web.Client.Current.Models;

namespace UiPath.Orchestrator.Core.Services.CredentialStoreHosts;
using ConfigurationEntry = OrchestratorCredentialsProxy.Web.Client.Current.Models.ConfigurationEntry;
using ConfigurationValueType = OrchestratorCredentialsProxy.Web.Client.Current.Models.ConfigurationValueType;

internal class HostedSecureStoreClient : IHostedSecureStoreClient
{
    /// <summary>
    /// May be null. In that case initialization returns early and both cached fields stay null.
    /// </summary>
    private readonly UiCredentialStore _credentialStore;
    private readonly ICredentialsProxyWebApi _api;
    /// <summary>
    /// Set only by InitializeClientsSecureStoreData and null until then.
    /// </summary>
    private IEnumerable<UiPath.Orchestrator.Extensibility.Configuration.ConfigurationEntry>? _configurationEntries;
    private SecureStoreInfo? _storeInfo;

    public HostedSecureStoreClient(UiCredentialStore credentialStore, ICredentialsProxyWebApi api)
    {
        _credentialStore = credentialStore;
        _api = api;
    }

    public IEnumerable<UiPath.Orchestrator.Extensibility.Configuration.ConfigurationEntry>? GetConfiguration()
    {
        return _configurationEntries;
    }

    public SecureStoreInfo? GetStoreInfo()
    {
        return _storeInfo;
    }

    public async Task InitializeClientsSecureStoreData()
    {
        if (_credentialStore is null)
        {
            return;
        }

        // The proxy looks up the store by this credential store's Type. The using statement
        // disposes the HTTP response wrapper once the method ends.
        using var store = await _api.CredentialStores.GetByCredentialstoreidentifierWithHttpMessagesAsync(_credentialStore.Type);

        var storeResponse = store.Body;

        // IsReadOnly falls back to false when the proxy omits it.
        _storeInfo =  new SecureStoreInfo
        {
            Identifier = storeResponse.Identifier,
            IsReadOnly = storeResponse.IsReadOnly ?? false
        };

        // Select is lazy, so the entries are built each time the configuration is enumerated, not
        // here. Each proxy value type is cast by its numeric value onto the extensibility enum, so
        // the two enums must keep matching values. A missing ValueType throws when the entries are
        // enumerated.
        _configurationEntries = storeResponse.StoreConfiguration.Select(x =>
        {
            return new UiPath.Orchestrator.Extensibility.Configuration.ConfigurationValue((UiPath.Orchestrator.Extensibility.Configuration.ConfigurationValueType)x.ValueType!.Value)
            {
                DisplayName = x.DisplayName,
                Key = x.Key
            };

        });
    }

    public async Task CheckHealth()
    {
        await _api.Health.GetAsync();
    }

    public async Task CheckCredentials()
    {
        // Unlike CheckHealth, this calls the authenticated health endpoint, so it also exercises
        // the bearer token the factory attached.
        await _api.Health.HealthAuthenticatedAsync();
    }

    public async Task<string?> CreateCredentialsAsync(string context, string key, UiPath.Orchestrator.Extensibility.SecureStores.Credential value)
    {
        var request = new CreateSecureStoreCredentialRequest()
        {
            Context = context,
            StoreCredential = new SecureStoreCredentialWithKey()
            {
                Key = key,
                Password = value.Password,
                Username = value.Username
            }
        };

        // Returns the key from the proxy's response, or null when there is no response.
        var response = await _api.CredentialStores.CreateCredentialsByCredentialstoreidentifierAsync(_storeInfo.Identifier, request);

        return response?.Key;
    }

    public async Task<string?> CreateValueAsync(string context, string key, string value)
    {
        var request = new CreateSecureStoreValueRequest()
        {
            Context = context,
            StoreValue = new SecureStoreValueWithKey()
            {
                Key = key,
                Value = value
            }
        };

        var response = await _api.CredentialStores.CreateValueByCredentialstoreidentifierAsync(_storeInfo.Identifier, request);

        return response?.Key;
    }

    public async Task<UiPath.Orchestrator.Extensibility.SecureStores.Credential?> GetCredentialsAsync(string context, string key)
    {
        var request = new RetriveCredentialStoreCredentialRequest()
        {
            Context = context,
            Key = key,
        };

        var response = await _api.CredentialStores.GetCredentialsByCredentialstoreidentifierAsync(_storeInfo.Identifier, request);

        // A null response yields null rather than an empty credential.
        if (response is null)
        {
            return null;
        }

        return new UiPath.Orchestrator.Extensibility.SecureStores.Credential() { Username = response.Username, Password = response.Password };
    }

    public async Task<string> GetValueAsync(string context, string key)
    {
        var request = new RetriveCredentialStoreValueRequest()
        {
            Context = context,
            Key = key,
        };
        
        var response = await _api.CredentialStores.GetValueByCredentialstoreidentifierAsync(_storeInfo.Identifier, request);

        // A null response yields null even though the return type is non-nullable.
        return response?.Value;
    }

    public async Task RemoveValueAsync(string context, string key)
    {
        var request = new DeleteCredentialStoreEntityRequest()
        {
            Context = context,
            Key = key,
        };

        await _api.CredentialStores.RemoveValueByCredentialstoreidentifierAsync(_storeInfo.Identifier, request);
    }

    public async Task<string?> UpdateCredentialsAsync(string context, string key, string oldAugumentedKey, UiPath.Orchestrator.Extensibility.SecureStores.Credential value)
    {
        // The request carries oldAugumentedKey as OldKey beside the new key, so the proxy receives
        // both the existing entry's key and the replacement.
        var request = new UpdateSecureStoreCredentialRequest()
        {
            Context = context,
            OldKey = oldAugumentedKey,
            StoreCredential = new SecureStoreCredentialWithKey()
            {
                Key = key,
                Password = value.Password,
                Username = value.Username
            }
        };

        var response = await _api.CredentialStores.UpdateCredentialsByCredentialstoreidentifierAsync(_storeInfo.Identifier, request);

        return response?.Key;
    }

    public async Task<string?> UpdateValueAsync(string context, string key, string oldAugumentedKey, string value)
    {
        var request = new UpdateSecureStoreValueRequest()
        {
            Context = context,
            OldKey = oldAugumentedKey,
            StoreValue = new SecureStoreValueWithKey()
            {
                Key = key,
                Value = value
            }
        };

        var response = await _api.CredentialStores.UpdateValueByCredentialstoreidentifierAsync(_storeInfo.Identifier, request);

        return response?.Key;
    }

    public async Task ValidateContextAsync(string context)
    {
        var request = new ValidateCredentialStoreRequest()
        {
            Context = context,
        };

        // Returns nothing; a rejected context shows up only as whatever the API call throws.
        await _api.CredentialStores.ValidateByCredentialstoreidentifierAsync(_storeInfo.Identifier, request);
    }

    public async Task<IEnumerable<string>?> GetAvailableCredentialStoreTypes()
    {
        var stores = await _api.CredentialStores.GetAllAsync();
        // ToList materializes the identifiers at once, unlike the lazy configuration entries; a
        // null listing yields null.
        return stores?.Stores.Select(s => s.Value.Identifier).ToList();
    }
}
