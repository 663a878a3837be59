namespace UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;

/// <summary>
/// A ServiceNow record changed (webhook "update").
/// </summary>
public class UpdateEntity : ServiceNowEntityCommand
{
    public string Name { get; set; }

    public string Description { get; set; }

    public string ForeignReference { get; set; }
}
