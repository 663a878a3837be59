/*
 * Queue retention choices, with fixed numeric values 0 to 2.
 */
namespace UiPath.Orchestrator.AutomationSolutions.Resources.Queues.V1;

public enum RetentionAction
{
    Delete = 0,
    Archive = 1,
    None = 2
}
