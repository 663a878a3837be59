/*
 * Encrypts and decrypts strings asynchronously with optional cancellation, and hands out a random
 * encryption key as a string.
 */
namespace UiPath.TestManagementHub.Common.Security.DataProtection;

using System.Threading;
using System.Threading.Tasks;

public interface IDataProtector
{
    string GetRandomEncryptionKey();

    Task<string> ProtectAsync(string plainText, CancellationToken cancellationToken = default);

    Task<string> UnprotectAsync(string encryptedTextWithIVPrefix, CancellationToken cancellationToken = default);
}
