namespace UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;

public class PingEventDto : EventDto
{
    public PingEventDto()
    {
        Type = EventTypeNames.Ping;
    }
}
