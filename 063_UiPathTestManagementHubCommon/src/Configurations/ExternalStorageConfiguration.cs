/*
 * Models external storage settings for Azure and S3-style stores, both derived from an empty base
 * type. Each builds a provider connection string from its properties and reports through
 * IsEmptyOrDefault whether any location or credential was set. Azure chooses among managed
 * identity, workload identity and account-key authentication. S3 chooses between instance-profile
 * credentials and an explicit host with keys.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations;

public class ExternalStorageConfiguration
{
    #region Properties

    #endregion
}

public class AzureExternalStorageConfiguration : ExternalStorageConfiguration
{
    #region Properties
    
    private const string ClientIdPlaceHolder = "CLIENT_ID";
    private string _clientId;
    private string _endpointSuffix;

    [JsonProperty(nameof(AccountName), NullValueHandling = NullValueHandling.Ignore)]
    public string AccountName { get; set; }

    [JsonProperty(nameof(AccountKey), NullValueHandling = NullValueHandling.Ignore)]
    public string AccountKey { get; set; }

    [JsonProperty(nameof(ClientId), NullValueHandling = NullValueHandling.Ignore)]
    public string ClientId
    {
        // A ClientId equal to the CLIENT_ID placeholder reads as null, so the connection string
        // leaves it out and IsEmptyOrDefault treats it as unset.
        get => _clientId is not null && _clientId.Equals(ClientIdPlaceHolder) ? null : _clientId;
        set => _clientId = value;
    }

    [JsonProperty(nameof(EndpointSuffix), NullValueHandling = NullValueHandling.Ignore)]
    public string EndpointSuffix
    {
        // Under managed identity the suffix gains a blob. prefix unless it already has one, e.g.
        // core.windows.net becomes blob.core.windows.net; a null suffix stays null because
        // comparing null with false fails.
        get => UseManagedIdentity ? (_endpointSuffix?.StartsWith("blob.") == false ? $"blob.{_endpointSuffix}" : _endpointSuffix) : _endpointSuffix;
        set => _endpointSuffix = value;
    }

    [JsonProperty(nameof(UseManagedIdentity), DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool UseManagedIdentity { get; set; } = false;

    #endregion

    #region Methods

    /// <summary>
    /// Managed identity is checked first and appends ClientId only when one is set. Otherwise a
    /// null or empty AccountKey selects workload identity, and only a non-empty key yields an
    /// account-key string. All three forms use https and the processed EndpointSuffix.
    /// </summary>
    public string ConnectionString =>
        UseManagedIdentity ? $"UseManagedIdentity=true;DefaultEndpointsProtocol={"https"};AccountName={AccountName};EndpointSuffix={EndpointSuffix}" + (ClientId is not null ? $";ClientId={ClientId}" : string.Empty) 
        : string.IsNullOrEmpty(AccountKey) ? $"UseWorkloadIdentity=true;DefaultEndpointsProtocol={"https"};AccountName={AccountName};EndpointSuffix={EndpointSuffix}"
        : $"DefaultEndpointsProtocol={"https"};AccountName={AccountName};AccountKey={AccountKey};EndpointSuffix={EndpointSuffix}";
    

    public bool IsEmptyOrDefault()
    {
        return 
            string.IsNullOrWhiteSpace(AccountName) &&
            string.IsNullOrWhiteSpace(AccountKey) &&
            string.IsNullOrWhiteSpace(ClientId) &&
            string.IsNullOrWhiteSpace(EndpointSuffix);
    }
    #endregion
}

public class S3ExternalStorageConfiguration : ExternalStorageConfiguration
{

    #region Properties

    [JsonProperty(nameof(Host))]
    public string Host { get; set; }

    [JsonProperty(nameof(Port))]
    public int Port { get; set; }

    [JsonProperty(nameof(AccessKey))]
    public string AccessKey { get; set; }

    [JsonProperty(nameof(SecretKey))]
    public string SecretKey { get; set; }

    [JsonProperty(nameof(Region), NullValueHandling = NullValueHandling.Ignore)]
    public string Region { get; set; }

    [JsonProperty(nameof(UseInstanceProfile), DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool UseInstanceProfile { get; set; }

    #endregion


    #region Methods

    public string ConnectionString =>
        UseInstanceProfile ? $"EndpointRegion={Region};ForcePathStyle=true;UseDefaultCredentials=true;SignatureVersion=4" :
            $"ServiceUrl=https://{Host}:{Port};UseHttp=false;ForcePathStyle=true;AccessKey={AccessKey};SecretKey={SecretKey};SignatureVersion=4";

    public bool IsEmptyOrDefault()
    {
        return 
            string.IsNullOrWhiteSpace(Host) &&
            Port == default &&
            string.IsNullOrWhiteSpace(AccessKey) &&
            string.IsNullOrWhiteSpace(SecretKey) &&
            string.IsNullOrWhiteSpace(Region);
    }

    #endregion
}
