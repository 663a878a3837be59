using UiPath.ResourceBuilder.Handlers.Overwrites;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Request;

namespace UiPath.ResourceBuilder.Services.ImportResources;

/// <summary>
/// Builds the resource set for an import or export while respecting overwrites that may already
/// exist in the target.
/// </summary>
public interface IImportResourcesService
{
    /// <summary>
    ///     Adds resources to an import solution definition taking into account existing overrides
    ///     that may or not exist in the target solution
    /// </summary>
    /// <param name="context">Full solution context</param>
    /// <param name="solution">The solution from disk, augmented with the source solution resources from Orchestrator</param>
    /// <param name="importSolution">The solution that is intended to be export or import</param>
    Task AddResourcesToSolution(ISolutionContext context, ISolutionContext importSolutionContext, SolutionDefinition solution,
        SolutionDefinition importSolution, ImportResourcesContext importContext, CancellationToken cancellationToken);

    /// <summary>
    /// Collects everything the import needs in one context. The key sets decide which resources and
    /// overwrites take part.
    /// </summary>
    Task<ImportResourcesContext> GetImportContextAsync(SolutionDefinition solution,
        SolutionDefinition sourceImportSolution, HashSet<string> resourceKeys, HashSet<string> solutionOverwriteKeys, Dictionary<string, ResourceOverwrite> importSolutionOverwrites, List<ResourceDefinition> resourceDefinitions,
        CancellationToken cancellationToken);
}
