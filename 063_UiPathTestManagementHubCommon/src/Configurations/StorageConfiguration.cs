using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.TestManagementHub.Common.Configurations;

/// <summary>
/// The "Storage" section: the local folder that attachments are kept in and the bucket that they
/// are moved to. Keys that this class does not model are kept as read, so a settings file written
/// back keeps them.
/// </summary>
public class StorageConfiguration
{
    public string Location { get; set; }

    public string BucketName { get; set; }

    /// <summary>
    /// The settings below are left out of a file written back while they keep their defaults.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public StorageProvider Provider { get; set; }

    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public bool IsExternalStorage { get; set; }

    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public int UploadSizeLimit { get; set; }

    /// <summary>
    /// Days after which an uploaded robot log attachment expires.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public int RobotLogAttachmentExpirationInDays { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public AzureExternalStorageConfiguration AzureExternalStorageSettings { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public S3ExternalStorageConfiguration S3ExternalStorageSettings { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public CephS3StorageConfiguration CephS3StorageSettings { get; set; }

    [JsonExtensionData]
    public IDictionary<string, JToken> OtherSettings { get; set; } = new Dictionary<string, JToken>();
}
