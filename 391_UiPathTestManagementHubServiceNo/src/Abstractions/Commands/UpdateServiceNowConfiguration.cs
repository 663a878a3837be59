using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;

/// <summary>
/// The connector's form as saved; a password of "***" keeps the stored one.
/// </summary>
public class UpdateServiceNowConfiguration : CommandBase
{
    public Guid Id { get; set; }

    public string ServerUrl { get; set; }

    public string UserName { get; set; }

    public string Password { get; set; }

    public string DefectType { get; set; }
}
