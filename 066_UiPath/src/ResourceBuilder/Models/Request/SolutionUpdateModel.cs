/*
 * Carries two required names, SolutionName and OldSolutionName, for a solution update.
 */
using System.ComponentModel.DataAnnotations;

namespace UiPath.ResourceBuilder.Models.Request;

public class SolutionUpdateModel
{
    public required string SolutionName { get; set; }

    public required string OldSolutionName { get; set; }
}
