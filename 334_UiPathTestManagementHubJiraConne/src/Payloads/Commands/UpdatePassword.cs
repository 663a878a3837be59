/*
 * Command with no JSON attributes. The profile copies its Id, Password and EncryptionType by name
 * onto JiraConnectionEntity.
 */
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Enums;

namespace UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;

public class UpdatePassword : CommandBase
{
    public Guid Id { get; set; }

    public string Password { get; set; }

    public EncryptionType EncryptionType { get; set; }
}
