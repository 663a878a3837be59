/*
 * Credential store contract that reads a credential as a key-value pair, and can set, remove and
 * check for one using vault or input parameters.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Core.Services.CredentialProviders
{
    public interface ICredentialsProvider
    {
        Task<KeyValuePair<string, string>> GetCredentialAsync(VaultParameters vaultParameters);

        Task SetCredentialAsync(CredentialInputParameters parameters);

        Task RemoveCredentialAsync(CredentialInputParameters parameters);

        Task<bool> HasCredentialAsync(VaultParameters vaultParameters);
    }
}
