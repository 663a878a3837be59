/*
 * Declares reading and saving a BundleArchivedState for a project directory and WorkflowState.
 * Reading can be synchronous or asynchronous, and the async read takes an optional full
 * bundle-state path.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.StudioCommon.CustomEntities;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;

public interface IJitAssemblyBundleStateSerializer
{
    BundleArchivedState GetBundleStateFromDisk(string projectDirectory, WorkflowState workflowState);

    ValueTask<BundleArchivedState> GetBundleStateFromDiskAsync(string projectDirectory, WorkflowState workflowState, string? bundleStateFullPath = null);

    ValueTask<BundleArchivedState> SaveBundleStateAsync(string projectDirectory, WorkflowState workflowState,
        IEnumerable<CustomTypesAssembly> assemblies);
}
