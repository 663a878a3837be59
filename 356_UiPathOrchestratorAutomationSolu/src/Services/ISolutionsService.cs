/*
 * Declares the solution lifecycle operations: install from an archive stream, uninstall the listed
 * resources, export selected resources, and commit a deployment in a given phase. Install and
 * commit take an optional root folder key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UiPath.Orchestrator.AutomationSolutions.Core.Dtos;
using UiPath.Orchestrator.AutomationSolutions.Core.Enums;
using UiPath.Orchestrator.AutomationSolutions.Core.Resources;

namespace UiPath.Orchestrator.AutomationSolutions.Core.Services;

public interface ISolutionsService
{
    Task<SolutionResult> InstallAsync(Guid deploymentKey, string instanceId, Guid? rootFolderKey, Stream solutionArchiveStream);
    Task<SolutionResult> UninstallAsync(Guid deploymentKey, string instanceId, List<BaseResourceIdentifier> resourceIdentifiers);
    Task<SolutionResources> ExportAsync(IEnumerable<ExportableResourceIdentifier> resourceIdentifiers);
    Task CommitAsync(Guid deploymentKey, string instanceId, Guid? rootFolderKey, CommitPhase commitPhase);
}
