namespace UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;

/// <summary>
/// A ServiceNow record deleted (webhook "delete").
/// </summary>
public class DeleteEntity : ServiceNowEntityCommand
{
}
