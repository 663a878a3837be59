/*
 * Carries the base workflow arguments plus a failure reason for the failure callback.
 */
namespace UiPath.Platform.Partition.Move.Workflow.Steps.FailFast;

public class FailFastCallbackArgs : BaseArgs
{
    public string Reason { get; set; }
}
