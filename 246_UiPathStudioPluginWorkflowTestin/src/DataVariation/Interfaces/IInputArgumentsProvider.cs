using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Contracts.Testing.DataVariation;
using UiPath.Studio.Plugin.Workflow.Contracts.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Testing.DataVariation.Interfaces;

/// <summary>
/// Extends the data variation source provider with operations that push extracted arguments into
/// test case documents.
/// </summary>
public interface IInputArgumentsProvider : IDataVariationSourceProvider
{
    /// <summary>
    /// Adds all arguments from a workflow to the current document
    /// </summary>
    /// <param name="workflowArgumentRequests">Arguments to be added to the workflow</param>
    /// <param name="document">Test case file</param>
    /// <param name="reloadDesigner">If true, the designer will be reloaded after the request is executed else it won't reload</param>
    Task AddArgumentsToDocument(IEnumerable<WorkflowArgumentAddRequest> workflowArgumentRequests, IDocument document, bool reloadDesigner = true);
    /// <summary>
    /// Adds all arguments as variables to the current document
    /// </summary>
    /// <param name="workflowArgumentRequests">Arguments to be added as variables to the workflow</param>
    /// <param name="document">Test case file</param>
    /// <param name="reloadDesigner">If true, the designer will be reloaded after the request is executed else it won't reload</param>
    Task ConvertArgumentsToVariableInDocument(IEnumerable<WorkflowArgumentAddRequest> workflowArgumentRequests, IWorkflowDocument document, bool reloadDesigner = true);
    /// <summary>
    /// Reads the data variation source associated with the given document.
    /// </summary>
    DataVariationSource GetDataVariationSource(IDocument document);
    /// <summary>
    /// Adds the arguments to every listed test case while a loading form is shown; the boolean
    /// reports the outcome.
    /// </summary>
    Task<bool> AddArgumentsWithLoadingForm(IReadOnlyCollection<ProjectFileInfo> testCases, IEnumerable<WorkflowArgumentAddRequest> arguments);
    /// <summary>
    /// Add a list of arguments to a document
    /// </summary>
    /// <param name="arguments">The list of arguments name to be added</param>
    /// <param name="projectItemPath">Path of the document</param>
    /// <param name="closeDocument">Close document after command execution</param>
    /// <param name="reloadDesigner">Reload designer after command execution</param>
    /// <remarks>If the arguments are/were already defined inside the document then no changes will be made</remarks>
    Task AddArgumentsToDocument(IEnumerable<WorkflowArgumentAddRequest> arguments, string projectItemPath, bool closeDocument = false, bool reloadDesigner = true);
    /// <summary>
    /// Same as the loading form variant for adding, but turns the arguments into variables in each
    /// listed test case.
    /// </summary>
    Task<bool> ConvertArgumentsToVariablesWithLoadingForm(IReadOnlyCollection<ProjectFileInfo> testCases, IEnumerable<WorkflowArgumentAddRequest> arguments);

    /// <summary>
    /// Checks, for the document at the given path, whether any of the named arguments are hidden by
    /// variables of the same scope.
    /// </summary>
    Task<bool> AreArgumentsHiddenByVariables(string projectItemPath, IEnumerable<string> arguments);
}
