/*
 * A distinct type with no members of its own, so all its settings and defaults come from
 * RetentionOptions.
 */
namespace UiPath.Orchestrator.Retention.Abstractions.Models;

public class RetentionDeletionOptions : RetentionOptions
{
}
