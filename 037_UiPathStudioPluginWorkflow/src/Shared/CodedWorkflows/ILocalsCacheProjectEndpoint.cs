using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Plugin.Workflow.Debugger.Locals.Models;

namespace UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows
{
    /// <summary>
    /// The project process's cache of the debugger's locals per code file: the shell fills and clears it while
    /// debugging, and the code editor's quick info reads a local's value from it.
    /// </summary>
    public interface ILocalsCacheProjectEndpoint : IIpcHandshake
    {
        Task<Void> ClearCache();

        Task<Void> UpdateLocalCache(string filePath, List<VariableDescription> variablesCache);

        bool TryGetValue(string expression, string filePath, out string result);
    }
}
