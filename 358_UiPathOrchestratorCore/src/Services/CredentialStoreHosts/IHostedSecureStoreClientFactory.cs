/*
 * Asynchronously builds a secure store client for a credential store host; the credential store is
 * optional and defaults to null.
 */
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Model.CredentialStore;

namespace UiPath.Orchestrator.Core.Services.CredentialStoreHosts;

public interface IHostedSecureStoreClientFactory
{
    Task<IHostedSecureStoreClient> CreateClient(UiCredentialStoreHost storeHost,
                                                UiCredentialStore credentialStore = null);
}
