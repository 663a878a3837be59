/*
 * Two definition origins; SolutionResource is zero, and therefore the default.
 */
namespace UiPath.ResourceBuilder.Models.Enums;

public enum DefinitionType
{
    SolutionResource,

    ProjectArtefactResource,
}
