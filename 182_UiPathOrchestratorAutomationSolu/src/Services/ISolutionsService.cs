/*
 * Entry point for solution lifecycle operations. Install and uninstall work on a deployment and
 * folder key and return a SolutionResult asynchronously. Compatibility is checked synchronously
 * from an archive stream, identified resources can be exported, and a deployment can be committed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UiPath.Orchestrator.AutomationSolutions.Dtos;

namespace UiPath.Orchestrator.AutomationSolutions.Services;

public interface ISolutionsService
{
	Task<SolutionResult> InstallAsync(
			Guid deploymentId,
			Guid folderKey,
			string callbackUrl,
			string compatibilityChecksum,
			Stream solutionArchiveStream);

	Task<SolutionResult> UninstallAsync(
			Guid deploymentId,
			Guid folderKey,
			string callbackUrl);

	CompatibilityResult CheckCompatibility(
		Stream solutionArchiveStream);

	Task<IEnumerable<ISolutionResource>> ExportAsync(IEnumerable<ResourceIdentificationDto> resourceIdentificationDtos);

	Task CommitAsync(
		Guid deploymentId,
		Guid folderKey);
}
