/*
 * Describes a publish location: required name, key, and personal-workspace flag.
 */
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Models;
public class PublishLocationDto
{
    public required string Name { get; set; }

    public Guid Key { get; set; }

    public bool IsPersonalWorkspace { get; set; }
}
