/*
 * Creation request naming a resource kind, with an optional type and API version.
 */
using System.ComponentModel.DataAnnotations;

namespace UiPath.ResourceBuilder.Models.Request;

public class VirtualResourceCreateModel
{
    public required string Kind { get; set; }

    public string? Type { get; set; }

    public string? ApiVersion { get; set; }
}
