/*
 * Keeps the latest list of local variable descriptions for each file path and looks up a
 * variable's value by its exact name. ClearCache empties every file's entry. These async methods
 * do no awaiting and return a Void marker.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using Void = UiPath.Studio.Plugin.Workflow.Contracts.Services.Void;
using UiPath.Studio.Plugin.Workflow.Debugger.Locals.Models;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows;
using UiPath.Studio.Project.Client.Ipc.Services;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services;

public class LocalsCacheProjectEndpoint : OneWayProjectEndpointBase, ILocalsCacheProjectEndpoint
{
    private readonly Dictionary<string, List<VariableDescription>> _localsCache;

    public LocalsCacheProjectEndpoint()
    {
        _localsCache = new Dictionary<string, List<VariableDescription>>();
    }

    public async Task<Void> ClearCache()
    {
        _localsCache.Clear();
        return new Void();
    }

    public async Task<Void> UpdateLocalCache(string filePath, List<VariableDescription> variablesCache)
    {
        // Blank or whitespace paths are ignored; a repeated path has its old list replaced by the
        // passed list, with no merging.
        if (!string.IsNullOrWhiteSpace(filePath))
        {
            if (!_localsCache.ContainsKey(filePath))
            {
                _localsCache.Add(filePath, new List<VariableDescription>());
            }
            _localsCache[filePath] = variablesCache;
        }
        
        return new Void();
    }

    public bool TryGetValue(string expression, string filePath, out string result)
    {
        // A miss returns false and leaves the result as an empty string.
        result = string.Empty;
        if (_localsCache.TryGetValue(filePath, out var localsList))
        {
            // Name matching is ordinal and case-sensitive, and when two entries share a name the
            // first one wins.
            var variable = localsList.FirstOrDefault(x => x.Name == expression);

            if (variable != null)
            {
                result = variable.Value;
                return true;
            }
        }

        return false;
    }
}
