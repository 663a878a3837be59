/*
 * Record holding the uninstall arguments, with init-only properties and the value equality that
 * record types provide.
 */
using System;

namespace UiPath.Orchestrator.AutomationSolutions.Dtos
{
	public record UninstallSolutionArgs
	{
		public Guid DeploymentId { get; init; }
		public bool Rollback { get; init; }
		public Guid FolderKey { get; init; }
		public string CallbackUrl { get; init; }
		public long FolderId { get; init; }
	}
}
