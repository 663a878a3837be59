/*
 * Writes default-valued arguments into a workflow document and reads a document's input argument
 * sets, one dictionary per set.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Studio.Analytics;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.Services
{
    internal interface IInputArgumentsProvider
    {
        Task AddArgumentsToDocument(Dictionary<string, object> argumentsWithDefaultValue, IWorkflowDocument document);
        Task<IEnumerable<IDictionary<string, object>>> GetArguments(IDocument document);
    }
}
