/*
 * Count of resources of one kind in one service, with both strings defaulting to empty.
 */
namespace UiPath.ResourceBuilder.Models.Response;

public class DeploymentResourceStats
{
    public int Count { get; set; }

    public string Kind { get; set; } = "";

    public string ServiceName { get; set; } = "";
}
