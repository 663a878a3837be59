/*
 * Solution resource entities, starting empty, with an optional document version string.
 */
using System.Collections.Generic;

namespace UiPath.ResourceBuilder.Models.Response;

public class SolutionEntities
{
    public string? DocVersion { get; set; }
    public List<SolutionResourceEntity> Resources { get; set; }= new();
}
