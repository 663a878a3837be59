/*
 * Supplies the data encryption key by base64-decoding the DataEncryptionKey string from the bound
 * security configuration. A missing or malformed value becomes a DataProtectionException with a
 * matching error type.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.Common.Security.DataProtection;

public class ConfigFileKeyProvider(IOptions<SecurityConfiguration> securityConfiguration): IKeyProvider
{
    /// <summary>
    /// The options value is read once here, and this one configuration object serves every later
    /// call.
    /// </summary>
    private readonly SecurityConfiguration _securityConfiguration = securityConfiguration?.Value ?? throw new ArgumentNullException(nameof(securityConfiguration));

    public Task<byte[]> GetEncryptionKeyAsync(CancellationToken cancellationToken = default)
    {
        // Null and empty strings both count as absent and raise KeyNotFound.
        if (string.IsNullOrEmpty(_securityConfiguration.DataEncryptionKey))
        {
            throw new DataProtectionException("Encryption key was not found in application settings",DataProtectionError.KeyNotFound);
        }

        byte[] encryptionKeyFromConfig;
        
        try
        {
            encryptionKeyFromConfig = Convert.FromBase64String(_securityConfiguration.DataEncryptionKey);
        }
        catch (FormatException e)
        {
            // The original FormatException is kept as the inner exception, and the error type is
            // InvalidKeyFormat.
            throw new DataProtectionException("Encryption key is in the wrong format.",e,DataProtectionError.InvalidKeyFormat);
        }

        return Task.FromResult(encryptionKeyFromConfig);
    }
}
