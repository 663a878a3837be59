namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.DocumentationSearch.Models;

/// <summary>
/// The documentation search's answer; Id is the request's correlation id.
/// </summary>
public class DocumentationSearchResponseModel
{
    public string Id { get; set; }

    public string Text { get; set; }
}
