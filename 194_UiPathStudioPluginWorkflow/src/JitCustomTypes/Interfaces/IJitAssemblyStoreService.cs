/*
 * Declares disk storage of custom-type assemblies per project directory: clearing previous
 * workflow states, reading assemblies back, and storing assemblies for a WorkflowState, which
 * returns a collection.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.StudioCommon.CustomEntities;

namespace UiPath.Studio.Plugin.Workflow.JitCustomTypes.Interfaces;

public interface IJitAssemblyStoreService
{
    ValueTask ClearPreviousWorkflowStates(string projectDirectory);
    IEnumerable<CustomTypesAssembly> GetAssembliesFromDisk(string projectDirectory);
    ValueTask<IEnumerable<CustomTypesAssembly>> TryStoreAssembliesOnDisk(string projectDirectory,
        WorkflowState workflowState, IEnumerable<CustomTypesAssembly> assemblies);
}
