/*
 * Base for solution resource DTOs, which gives each one a required key that cannot be edited.
 */
using System.ComponentModel.DataAnnotations;
using UiPath.Orchestrator.AutomationSolutions.Attributes;

namespace UiPath.Orchestrator.AutomationSolutions.Resources;

public abstract class SolutionResourceDto
{
    [Required]
    [PropertyEditable(Editable.Locked)]
    public string SolutionResourceKey { get; set; }
}
