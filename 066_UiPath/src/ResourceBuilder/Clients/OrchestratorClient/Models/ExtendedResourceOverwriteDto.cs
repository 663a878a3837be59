/*
 * One resource overwrite for Orchestrator: its type and key, an optional entity id and name, and
 * name/value properties.
 */
namespace UiPath.ResourceBuilder.Clients.OrchestratorClient.Models;

public class ExtendedResourceOverwriteDto
{
    public required string ResourceType { get; set; }

    public required string ResourceKey { get; set; }

    public string? EntityId { get; set; }

    public string? ResourceName { get; set; }

    public required IReadOnlyList<NameValueDto> Properties2 { get; set; }
}
