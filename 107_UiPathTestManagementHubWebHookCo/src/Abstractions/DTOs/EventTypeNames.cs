/*
 * String identifiers for defect statistics, defect creation and ping events.
 */
namespace UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;

public static class EventTypeNames
{
    public const string DefectKpi = "defect.kpi";
    public const string DefectCreate = "defect.create";
    public const string Ping = "ping";
}
