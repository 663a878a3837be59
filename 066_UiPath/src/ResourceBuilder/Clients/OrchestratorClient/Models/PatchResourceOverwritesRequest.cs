/*
 * Patch body with the overwrites to apply to the listed process keys, plus a Replace flag.
 */
namespace UiPath.ResourceBuilder.Clients.OrchestratorClient.Models;

public class PatchResourceOverwritesRequest
{
    public required IReadOnlyList<Guid> ProcessKeys { get; set; }

    public required IReadOnlyList<ExtendedResourceOverwriteDto> Overwrites { get; set; }

    public bool Replace { get; set; }
}
