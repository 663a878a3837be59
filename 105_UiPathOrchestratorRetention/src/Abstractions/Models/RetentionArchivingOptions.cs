/*
 * Reuses every RetentionOptions setting unchanged under a distinct type, adding no members of its
 * own.
 */
namespace UiPath.Orchestrator.Retention.Abstractions.Models;

public class RetentionArchivingOptions : RetentionOptions
{
}
