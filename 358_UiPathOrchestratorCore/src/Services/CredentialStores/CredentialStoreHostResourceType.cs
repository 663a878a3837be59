/*
 * Lists five resource kinds, numbered 0 to 4 in declaration order.
 */
namespace UiPath.Orchestrator.Core.Services.CredentialStores;

public enum CredentialStoreHostResourceType
{
    AssetCredential,
    RobotCredential,
    BucketCredential,
    Secrets,
    CredentialStore,
}
