/*
 * Serves design-time build requests from the shell by delegating to the design build service. One
 * call loads the design-time assembly. The other reports the file location of the currently cached
 * compiled assembly.
 */
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Project.Client.Ipc.Services;

using Void = UiPath.Studio.Plugin.Workflow.Contracts.Services.Void;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services;

internal class CodeDesignBuildProjectEndpoint : OneWayProjectEndpointBase, ICodeDesignBuildProjectEndpoint
{
    private readonly IDesignBuildService _designBuildService;

    public CodeDesignBuildProjectEndpoint(IDesignBuildService designBuildService)
    {
        _designBuildService = designBuildService;
    }

    public async Task<Void> LoadDesignTimeAssembly()
    {
        await _designBuildService.LoadDesignTimeAssembly();

        return new Void();
    }

    public async Task<string> GetDesignTimeAssembly()
    {
        // Returns an empty string when there is no compilation cache or no current assembly, so
        // callers check for empty rather than null.
        var assembly = _designBuildService.AssemblyCompilationCache?.GetCurrentAssembly();
        if (assembly == null)
        {
            return string.Empty;
        }

        return assembly.Location;
    }
}
