/*
 * Declares two encryption kinds, Legacy and Key, with underlying values 0 and 1.
 */
namespace UiPath.TestManagementHub.Jira.Connector.Payloads.Enums
{
    public enum EncryptionType
    {
        Legacy,
        Key
    }
}
