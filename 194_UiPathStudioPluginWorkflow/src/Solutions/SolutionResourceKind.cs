/*
 * Lists four solution resource kinds; ResourceSearchViewModel chooses node icons by them.
 */
namespace UiPath.Studio.Plugin.Workflow.Solutions;

public enum SolutionResourceKind
{
    Queue,
    Asset,
    Entity,
    Connection
}
