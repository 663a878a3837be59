/*
 * Implements the secure store contract by handing every operation, unchanged, to a hosted client
 * supplied through the constructor. No state is kept here other than that client. Initialize
 * accepts host settings but does nothing with them, so any configuration has to come from the
 * client. The configuration and store info calls return the client's results directly. Each
 * asynchronous method awaits the client's task and returns its result, or propagates its
 * exception.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.Extensibility.Configuration;
using UiPath.Orchestrator.Extensibility.SecureStores;

namespace UiPath.Orchestrator.Core.Services.CredentialStoreHosts;

public class HostedSecureStore : ISecureStore
{
	private readonly IHostedSecureStoreClient _secureStoreHostedClient;

	public HostedSecureStore(IHostedSecureStoreClient secureStoreHostedClient)
	{
		_secureStoreHostedClient = secureStoreHostedClient;
	}

	/// <summary>
	/// The host settings are ignored, so calling this has no effect on later operations.
	/// </summary>
	public void Initialize(Dictionary<string, string> hostSettings)
	{
	}

	public IEnumerable<ConfigurationEntry> GetConfiguration()
	{
		return _secureStoreHostedClient.GetConfiguration();
	}

	public SecureStoreInfo GetStoreInfo()
	{
		return _secureStoreHostedClient.GetStoreInfo();
	}

	public async Task<string> CreateCredentialsAsync(string context, string key, Credential value)
	{
		return await _secureStoreHostedClient.CreateCredentialsAsync(context, key, value);
	}

	public async Task<string> CreateValueAsync(string context, string key, string value)
	{
		return await _secureStoreHostedClient.CreateValueAsync(context, key, value);
	}

	public async Task<Credential> GetCredentialsAsync(string context, string key)
	{
		return await _secureStoreHostedClient.GetCredentialsAsync(context, key);
	}

	public async Task<string> GetValueAsync(string context, string key)
	{
		return await _secureStoreHostedClient.GetValueAsync(context, key);
	}

	public async Task RemoveValueAsync(string context, string key)
	{
		await _secureStoreHostedClient.RemoveValueAsync(context, key);
	}

	/// <summary>
	/// The old key and the new credential are forwarded exactly as given, and the client's returned
	/// string is passed back.
	/// </summary>
	public async Task<string> UpdateCredentialsAsync(string context, string key, string oldAugumentedKey, Credential value)
	{
		return await _secureStoreHostedClient.UpdateCredentialsAsync(context, key, oldAugumentedKey, value);
	}

	public async Task<string> UpdateValueAsync(string context, string key, string oldAugumentedKey, string value)
	{
		return await _secureStoreHostedClient.UpdateValueAsync(context, key, oldAugumentedKey, value);
	}

	public async Task ValidateContextAsync(string context)
	{
		await _secureStoreHostedClient.ValidateContextAsync(context);
	}
}
