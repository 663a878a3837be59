/*
 * Publishes partition-move settings with their secret values encrypted. Options are read once at
 * construction. Each call builds a new dictionary whose key is the configuration property's name
 * and whose value is encrypted with the configured key.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Options;
using UiPath.Platform.Partition.Move.Workflow.Dto;
using UiPath.Platform.Partition.Move.Workflow.Utils;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.PropertiesRetrieval;

public class PartitionMovePropertiesService : IPartitionMovePropertiesService
{
    private readonly PartitionMovePropertiesConfiguration _propertiesConfig;
    private readonly string _encryptionKey;

    public PartitionMovePropertiesService(IOptions<PartitionMovePropertiesConfiguration> propertiesConfigOptions)
    {
        _propertiesConfig = propertiesConfigOptions.Value;
        _encryptionKey = _propertiesConfig.EncryptionKey;
    }
    
    /// <summary>
    /// The entry's key comes from nameof, so renaming the configuration property also changes the
    /// key that consumers receive.
    /// </summary>
    public PropertiesResponse GetPartitionMoveProperties()
        => new()
        {
            Properties = new Dictionary<string, string>()
            {
                { nameof(PartitionMovePropertiesConfiguration.DatabaseConnectionString), EncryptSecret(_propertiesConfig.DatabaseConnectionString) }
            }
        };

    /// <summary>
    /// A null or empty value is returned unchanged. Any other value comes back as Base64 of a
    /// random IV followed by the AES ciphertext, so encrypting the same text twice gives different
    /// results.
    /// </summary>
    public string EncryptSecret(string secretValue)
        => EncryptionManager.EncryptString(secretValue, _encryptionKey);
}
