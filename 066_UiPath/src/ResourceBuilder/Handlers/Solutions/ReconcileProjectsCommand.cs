/*
 * Command for the reconcile handler: the solution context plus a project list and solution name,
 * both required at initialisation.
 */
using UiPath.ResourceBuilder.Models.Request;

namespace UiPath.ResourceBuilder.Handlers.Solutions;

public class ReconcileProjectsCommand(
    ISolutionContext solutionContext)
    : ContextCommand(solutionContext)
{
    public required SolutionProjectsModel SolutionProjects { get; set; }
    public required string SolutionName { get; set; }
}
