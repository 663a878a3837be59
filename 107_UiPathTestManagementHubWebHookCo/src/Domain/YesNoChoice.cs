/*
 * Two-value choice serialized by name in configuration commands; No is 0.
 */
namespace UiPath.TestManagementHub.WebHook.Connector.Domain;

public enum YesNoChoice
{
    No,
    Yes
}
