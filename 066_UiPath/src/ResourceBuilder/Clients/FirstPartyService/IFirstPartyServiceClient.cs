using System.CodeDom.Compiler;
using UiPath.ResourceBuilder.Models.Internal;

namespace UiPath.ResourceBuilder.Clients.FirstPartyService;

[GeneratedCode("NSwag", "14.0.3.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
public interface IFirstPartyServiceClient : IFirstPartyServiceClientBase
{
    /// <summary>
    /// Gets the metadata file of the service.
    /// </summary>
    /// <returns>The metadata file with the specification of the service.</returns>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    System.Threading.Tasks.Task<FileResponse> GetMetadataAsync(System.Threading.CancellationToken cancellationToken = default);

    /// <summary>
    /// Checks whether the metadata file is available.
    /// </summary>
    /// <returns>The metadata file is available.</returns>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    System.Threading.Tasks.Task HeadMetadataAsync(System.Threading.CancellationToken cancellationToken = default);

    /// <summary>
    /// Sets the runtime dependencies.
    /// </summary>
    /// <param name="deploymentKey">The optional unique identifier of the deployment.</param>
    /// <param name="instanceId">An optional instance ID that applies additional uniqueness to the resource.</param>
    /// <param name="rootFolderKey">The optional unique identifier of the root folder.</param>
    /// <returns>The runtime dependencies.</returns>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    System.Threading.Tasks.Task SetStateAsync(System.Guid? deploymentKey = default, string instanceId = null, System.Guid? rootFolderKey = default, string state = null, SetRuntimeDependenciesRequest request = null, System.Threading.CancellationToken cancellationToken = default);

    /// <summary>
    /// Installs the given solution.
    /// </summary>
    /// <param name="deploymentKey">The optional unique identifier of the deployment.</param>
    /// <param name="instanceId">An optional instance ID that applies additional uniqueness to the resource.</param>
    /// <param name="action">The deployment action.</param>
    /// <param name="rootFolderKey">The optional unique identifier of the root folder.</param>
    /// <returns>The result.</returns>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    System.Threading.Tasks.Task<SolutionResult> InstallAsync(System.IO.Stream body = null, System.Guid? deploymentKey = default, string instanceId = null, SolutionDeploymentAction? action = default, System.Guid? rootFolderKey = default, System.Threading.CancellationToken cancellationToken = default);

    /// <summary>
    /// Uninstalls the given solution.
    /// </summary>
    /// <param name="deploymentKey">The optional unique identifier of the deployment.</param>
    /// <param name="instanceId">An optional instance ID that applies additional uniqueness to the resource.</param>
    /// <param name="action">The deployment action.</param>
    /// <param name="rootFolderKey">The optional unique identifier of the root folder.</param>
    /// <returns>The result.</returns>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    System.Threading.Tasks.Task<SolutionResult> UninstallAsync(ResourceIdentifiersOfUninstallResourceIdentifier resourceIdentifiers, System.Guid? deploymentKey = default, string instanceId = null, bool? rollback = default, SolutionDeploymentAction? action = default, System.Guid? rootFolderKey = default, System.Threading.CancellationToken cancellationToken = default);

    /// <summary>
    /// Exports the given resource identifiers.
    /// </summary>
    /// <returns>The solution resources.</returns>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    System.Threading.Tasks.Task<SolutionResources> ExportAsync(ResourceIdentifiersOfExportResourceIdentifier exportResources, System.Threading.CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets translations as a dictionary
    /// </summary>
    /// <returns>A <see cref="Task{TResult}"/> representing the asynchronous operation, containing the translations as a dictionary.</returns>
    System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyDictionary<string, string>> GetTranslationsAsync(string lang = null, System.Threading.CancellationToken cancellationToken = default);

    /// <summary>
    /// The result of the validation.
    /// </summary>
    /// <param name="deploymentKey">The optional unique identifier of the deployment.</param>
    /// <param name="rootFolderKey">The optional unique identifier of the root folder.</param>
    /// <returns>The validation result.</returns>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    System.Threading.Tasks.Task<ActionValidationResult> ValidateAsync(System.IO.Stream body = null, System.Guid? deploymentKey = default, System.Guid? rootFolderKey = default, string action = null, System.Threading.CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets the lookup results.
    /// </summary>
    /// <param name="kind">The kind of lookup.</param>
    /// <param name="type">The specific type to lookup.</param>
    /// <param name="queryOptions">The query options for the lookup.</param>
    /// <returns>The lookup response.</returns>
    /// <exception cref="ApiException">A server side error occurred.</exception>
    System.Threading.Tasks.Task<LookupResponse> LookupAsync(string kind = null, string type = null, QueryOptions? queryOptions = default, string search = null, string filter = null, int? skip = default, int? take = default, System.Threading.CancellationToken cancellationToken = default);
}
