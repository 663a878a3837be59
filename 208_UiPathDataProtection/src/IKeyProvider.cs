/*
 * Declares asynchronous, cancellable access to encryption keys: fetching key bytes by an optional
 * identifier and generating a stored key per partition.
 */
using System.Threading.Tasks;

namespace UiPath.DataProtection
{
    public interface IKeyProvider
    {
        Task<byte[]> GetEncryptionKeyAsync(string encryptionKeyIdentifier = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        Task<string> GenerateAndStoreEncryptionKeyAsync(int partitionId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
    }
}
