/*
 * What a busy state applies to: an activity, a workflow, or properties.
 */
namespace System.Activities.ViewModels.Interfaces;

public enum BusyKind
{
    Activity,
    Workflow,
    Properties
}
