/*
 * Immutable result of adding or updating a solution resource: the resource, the addition status
 * and whether it was saved. Status serializes as its enum name rather than a number.
 */
using System.Text.Json.Serialization;

namespace UiPath.ResourceBuilder.Models.Response;

public class AddOrUpdateResourceToSolutionResponse
{
    public AddOrUpdateResourceToSolutionResponse(
        SolutionResource resource,
        ResourceAdditionStatus status,
        bool saved)
    {
        Status = status;
        Resource = resource;
        Saved = saved;
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public ResourceAdditionStatus Status { get; }

    public SolutionResource Resource { get; }

    public bool Saved { get; }
}
