/*
 * A named property with an optional value, used for overwrite properties.
 */
namespace UiPath.ResourceBuilder.Clients.OrchestratorClient.Models;

public class NameValueDto
{
    public required string Name { get; set; }

    public string? Value { get; set; }
}
