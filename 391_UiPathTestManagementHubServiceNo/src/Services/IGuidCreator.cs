namespace UiPath.TestManagementHub.ServiceNow.Connector.Services;

/// <summary>
/// Source of new Guids (GuidCreator).
/// </summary>
public interface IGuidCreator
{
    Guid CreateGuid();
}
