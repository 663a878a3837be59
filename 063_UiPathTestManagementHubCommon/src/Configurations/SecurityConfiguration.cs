/*
 * Carries the data encryption key. IsEmptyOrDefault is true when the key is null or empty.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations;

public class SecurityConfiguration
{
    [JsonProperty("DataEncryptionKey")]
    public string DataEncryptionKey { get; set; } = null;
    
    public bool IsEmptyOrDefault()
    {
        return string.IsNullOrEmpty(DataEncryptionKey);
    }
}
