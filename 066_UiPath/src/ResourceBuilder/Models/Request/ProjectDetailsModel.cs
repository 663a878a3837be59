/*
 * Project name and description, both required when created, plus an optional solution name.
 */
using System.ComponentModel.DataAnnotations;

namespace UiPath.ResourceBuilder.Models.Request;

public class ProjectDetailsModel
{
    public required string Name { get; set; }
    public string? SolutionName { get; set; }

    public required string Description { get; set; }
}
