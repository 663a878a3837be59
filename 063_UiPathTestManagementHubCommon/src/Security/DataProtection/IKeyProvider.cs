/*
 * Supplies raw encryption key bytes asynchronously with optional cancellation.
 */
namespace UiPath.TestManagementHub.Common.Security.DataProtection;

using System.Threading;
using System.Threading.Tasks;

public interface IKeyProvider
{
    Task<byte[]> GetEncryptionKeyAsync(CancellationToken cancellationToken = default);
}
