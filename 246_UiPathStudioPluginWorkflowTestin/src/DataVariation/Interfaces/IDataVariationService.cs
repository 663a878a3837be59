/*
 * Declares the operations callers use on test-case data variations: building or loading a source,
 * adding or removing one, reading its table or model, clearing stale references, and extracting
 * workflow arguments from a source.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Contracts.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Contracts.Testing.DataVariation;
using UiPath.Studio.Plugin.Workflow.Contracts.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Testing.DataVariation.Interfaces;

public interface IDataVariationService
{
    IDataVariationSource GetNewDataVariationSource(DataVariationModel dataVariationModel);
    IDataVariationSource GetDataVariationSource(string dataVariationPath);
    /// <summary>
    /// The target defaults to null when omitted; the result is returned as a string.
    /// </summary>
    string AddDataVariation(IDataVariationSource source, string targetDataVariation = null);
    bool RemoveDataVariation(IProject project, string dataVariationPath);
    DataTable GetDataVariationTable(IProject project, ITestCaseFileProjectItem testCaseFileProjectItem);
    /// <summary>
    /// Returns the concrete DataVariationSource rather than the interface, and takes a relative
    /// path.
    /// </summary>
    DataVariationSource GetDataVariation(string dataVariationRelativePath);
    void CleanOldDataVariationReferences(string destination, string dataVariationFilePath);
    /// <summary>
    /// Asynchronous; yields argument-add requests built from the source.
    /// </summary>
    Task<IEnumerable<WorkflowArgumentAddRequest>> ExtractArguments(IDataVariationSource dataVariationSource);
    DataVariationModel GetModel(string dataVariationPath);
}
