/*
 * Two encryption kinds; by default Legacy is 0 and Key is 1.
 */
namespace UiPath.TestManagementHub.XRay.Connector.Payloads.Enums;

public enum EncryptionType
{
    Legacy,
    Key
}
