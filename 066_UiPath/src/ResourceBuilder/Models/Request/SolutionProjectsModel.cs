/*
 * A solution name with its projects. Projects starts empty but, being required, must still be set
 * by the creator.
 */
using System.Collections.Generic;

namespace UiPath.ResourceBuilder.Models.Request;

public class SolutionProjectsModel
{
    public required string SolutionName { get; set; }
    public required IList<ProjectDetails> Projects { get; set; } = new List<ProjectDetails>();
}
