/*
 * Pairs a solution resource key with the overwrite set for it.
 */
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;

namespace UiPath.ResourceBuilder.Handlers.Overwrites;

public class ResourceOverwriteModel
{
    public required string SolutionResourceKey { get; set; }
    
    public Overwrite Overwrite { get; set; }
}
