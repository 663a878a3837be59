/*
 * Selects the retention operation for queue items; Delete is the default value 0.
 */
namespace UiPath.Orchestrator.Retention;

public enum RetentionAction
{
    Delete,
    Archive
}
