/*
 * Command that carries a new password and its encryption type. It is mapped onto the connection
 * entity by name.
 */
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Enums;

namespace UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;

public class UpdatePassword : CommandBase
{
    public Guid Id { get; set; }

    public string Password { get; set; }

    public EncryptionType EncryptionType { get; set; }
}
