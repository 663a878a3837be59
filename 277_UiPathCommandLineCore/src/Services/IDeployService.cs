/*
 * Splits deployment into two steps. UploadPackage sends a package file to an Orchestrator tenant
 * and returns an UploadedPackageModel. DeployPackage then takes that model, the destination type,
 * the environments and the entry points, and returns the resulting ReleaseDto records.
 */
using UiPath.CommandLine.Core.Arguments.Package;
using UiPath.CommandLine.Core.Clients;
using UiPath.CommandLine.Core.Models;
using UiPath.Orchestrator.Web.ClientV3;
using UiPath.CommandLine.Core.Arguments;

namespace UiPath.CommandLine.Core.Services;

public interface IDeployService: IService<DeployOptions>
{
    /// <summary>
    /// ignoreLibraryDeployConflict defaults to false, so conflicts are only ignored when a caller
    /// asks for it.
    /// </summary>
    public Task<UploadedPackageModel> UploadPackage(string correlationId,
        string packagePath,
        PackageType packageType,
        string orchestratorUrl,
        string orchestratorTenant,
        bool ignoreLibraryDeployConflict = false);
    /// <summary>
    /// processesToCreate and processName are optional and default to null.
    /// </summary>
    public Task<IEnumerable<ReleaseDto>> DeployPackage(BaseAuthenticatedOptions options,
        UploadedPackageModel package,
        OrchestratorDestination destinationType,
        IEnumerable<string> targetEnvironmentNames, 
        IEnumerable<string> entryPointPaths,
        IEnumerable<ProcessToCreate> processesToCreate = null,
        string processName = null);
}
