/*
 * A Redmine tracker given as a numeric id and a display name, with default JSON keys.
 */
namespace UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;

public class RedmineTrackerDto
{
    public int Id { get; set; }

    public string Name { get; set; }
}
