namespace UiPath.TestManagementHub.Common.Configurations;

/// <summary>
/// The settings of a Ceph S3 gateway: its host and port, the protocol, and the key pair.
/// </summary>
public class CephS3StorageConfiguration
{
    public string Host { get; set; }

    public int Port { get; set; }

    public string AccessKey { get; set; }

    public string SecretKey { get; set; }

    public bool UseSecureProtocol { get; set; }

    public string ServiceUrl => $"{(UseSecureProtocol ? "https" : "http")}://{Host}:{Port}";
}
