using System.Text.Json.Nodes;
using UiPath.ResourceBuilder.Handlers.Overwrites;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Request;

namespace UiPath.ResourceBuilder.Services;

/// <summary>
/// Tenant overwrites and debug (per-user) overwrites are kept separately. The dictionaries are
/// keyed by resource key.
/// </summary>
public interface IResourceOverwritesService
{
    /// <summary>
    ///     Gets the list of non-debug resource overwrites from Orchestrator
    /// </summary>
    Task<List<ResourceOverwrite>> GetTenantResourceOverwritesAsync(ISolutionContext context, CancellationToken cancellationToken = default);

    /// <summary>
    ///     Gets the non-debug resource overwrites from Orchestrator as a dictionary
    /// </summary>
    Task<Dictionary<string, ResourceOverwrite>> GetTenantResourceOverwritesDictionaryAsync(ISolutionContext context, OverwriteType? type = null, CancellationToken cancellationToken = default);

    /// <summary>
    ///     Gets the list of debug overwrites for the solution if they exist in Orchestrator
    /// </summary>
    Task<Dictionary<string, ResourceOverwrite>> GetDebugOverwrites(ISolutionContext context, CancellationToken cancellationToken = default);
    
    
    /// <summary>
    /// Reads debug overwrites using a file storage provider.
    /// </summary>
    Task<UserResourceOverwrites> ReadDebugOverwritesAsync(ISolutionContext context, CancellationToken cancellationToken);

    /// <summary>
    /// Persists the user's debug overwrites that ReadDebugOverwritesAsync loads.
    /// </summary>
    Task SaveOverwritesAsync(ISolutionContext context, UserResourceOverwrites overwrites, CancellationToken cancellationToken);

    /// <summary>
    /// Removes overwrites only for the listed resource keys and leaves the others untouched.
    /// </summary>
    Task RemoveOverwriteForResourcesAsync(ISolutionContext context, string[] resourceKeys, CancellationToken cancellationToken);

    /// <summary>
    /// Manages the solution overwrites by checking if the solution has an existing debug overwrite.
    /// If not, adds or updates the resource overwrite.
    /// </summary>
    Task ManageSolutionOverwritesAsync(ISolutionContext context, List<ResourceOverwrite> resourceOverwrites, CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets the overwrite data for a resource. Including if it has and is dependency, what's the overwrite type and if it has unbound environment variables.
    /// </summary>
    Task<ResourceOverwriteData> GetResourceOverwriteData(ISolutionContext solution, ResourceDefinition resource,
        CancellationToken cancellationToken);

    /// <summary>
    /// Like GetResourceOverwriteData, but it uses an overwrite the caller already holds instead of
    /// looking one up.
    /// </summary>
    Task<ResourceOverwriteData> GetOverwriteData(ISolutionContext solution, ResourceDefinition resource,
        Overwrite resourceOverwrite, CancellationToken cancellationToken);

    /// <summary>
    /// The result maps resource keys to errors. Keys without errors are absent, so an empty
    /// dictionary means every overwrite is valid.
    /// </summary>
    Task<Dictionary<string, OverwriteValidationError>> GetOverwritesValidationErrors(SolutionDefinition solution,
        IDictionary<string, Overwrite> resourceOverwrites, CancellationToken cancellationToken);
    
    /// <summary>
    /// Gets the resource overwrites for a solution.
    /// </summary>
    Task<Dictionary<string, Overwrite>> GetResourceOverwritesAsync(ISolutionContext solution, CancellationToken cancellationToken = default);
}
