using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;

/// <summary>
/// A ServiceNow record named by a webhook call: the record's sys_id and table, and the token of
/// the connection the call came in on.
/// </summary>
public abstract class ServiceNowEntityCommand : CommandBase
{
    public string Token { get; set; }

    public string SysId { get; set; }

    public string SysClassName { get; set; }

    public override string ToString() => $"{GetType().Name} SysId={SysId} SysClassName={SysClassName}";
}
