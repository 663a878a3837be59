/*
 * Carries the key of a project to add, starting empty rather than null.
 */
namespace UiPath.Studio.Solutions.Models;

public class AddProjectRequest
{
    public string ProjectKey { get; set; } = string.Empty;
}
