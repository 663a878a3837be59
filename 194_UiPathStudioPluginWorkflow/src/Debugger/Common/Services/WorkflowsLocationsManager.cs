using System.Collections.Generic;
using System.Linq;
using UiPath.Project;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Debugger.Common.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Common.Services;

/// <summary>
/// Keeps the debugger's locations (bookmarks, breakpoints) of each workflow of a project, keyed by
/// the workflow's file path, for the project's expression language.
/// </summary>
internal class WorkflowsLocationsManager<T>(Dictionary<string, IEnumerable<T>> locationsMap, ExpressionLanguage? expressionLanguage)
    where T : WorkflowLocation
{
    protected readonly Dictionary<string, IEnumerable<T>> _locationsMap = locationsMap ?? new Dictionary<string, IEnumerable<T>>();

    public ExpressionLanguage? ExpressionLanguage { get; } = expressionLanguage;

    /// <summary>
    /// The locations of the document's workflow; none for a workflow that has none.
    /// </summary>
    public IEnumerable<T> Get(IDocument document)
    {
        if (document?.FilePath != null && _locationsMap.TryGetValue(document.FilePath, out var locations) && locations != null)
        {
            return locations;
        }

        return Enumerable.Empty<T>();
    }
}
