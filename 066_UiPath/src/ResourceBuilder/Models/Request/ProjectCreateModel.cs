/*
 * Project details extended with an optional solution name for creation requests.
 */
namespace UiPath.ResourceBuilder.Models.Request;

public class ProjectCreateModel: ProjectDetails
{
    public string? SolutionName{ get; set; }
}
