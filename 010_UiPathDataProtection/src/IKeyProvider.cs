/*
 * Contract for asynchronously getting key bytes, optionally by identifier, and for generating and
 * storing a new key for a partition, which returns a string.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.DataProtection;

public interface IKeyProvider
{
    Task<byte[]> GetEncryptionKeyAsync(string? encryptionKeyIdentifier = null, CancellationToken cancellationToken = default);
    Task<string> GenerateAndStoreEncryptionKeyAsync(int partitionId, CancellationToken cancellationToken = default);
}
