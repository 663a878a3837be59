/*
 * Contract for storing global variable definitions asynchronously and reading back the loaded
 * ones, as string-keyed dictionaries of definitions and of their types.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Workflow.Shared.GlobalVariables;

namespace UiPath.Studio.Plugin.Workflow.Shared.GlobalVariables
{
    public interface IGlobalVariablesProjectService
    {
        Task StoreVariables(IEnumerable<GlobalVariableDefinition> variables);
        Dictionary<string, GlobalVariableDefinition> GetCurrentlyLoadedVariables();
        Dictionary<string, Type> GetCurrentlyLoadedVariablesTypes();
    }
}
