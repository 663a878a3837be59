/*
 * Reads workflow arguments on behalf of the project process. GetWorkflowArguments extracts them
 * from a workflow file, and GetArgumentsFromCodeDocument parses a code document with help from a
 * semantic type provider. Both pass the arguments, with the path of a JSON file named after the
 * source with ".json" appended, to the same helper and return its output as a list. The file-based
 * method does its work synchronously and returns an already completed task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.CodedWorkflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Contracts.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.Shared.Utilities;
using UiPath.Studio.Project.Client.Ipc.Services;
using UiPath.WorkflowProcessor.Common.Utils;
using WorkflowArgumentInfo = UiPath.Project.WorkflowArgumentInfo;

namespace UiPath.Studio.Plugin.Workflow.Utilities;

public sealed class UtilitiesInProjectProcess : OneWayProjectEndpointBase, IUtilitiesInProjectProcess
{
    /// <summary>
    /// Kept as a factory, so a provider is obtained at each code-document call rather than once at
    /// construction.
    /// </summary>
    private readonly Func<ISemanticTypeProvider> _semanticTypeProvider;

    public UtilitiesInProjectProcess(Func<ISemanticTypeProvider> semanticTypeProvider)
    {
        _semanticTypeProvider = semanticTypeProvider;
    }

    public Task<IReadOnlyCollection<WorkflowArgumentInfo>> GetWorkflowArguments(string filename, bool useFastRead = true)
    {
        // The fast read and the full read go through different extractors; both give the
        // arguments' serializable info, which is merged with the sidecar file.
        var infos = useFastRead ? WorkflowContentExtractor.GetWorkflowArgumentsFast(filename) : WorkflowContentExtractor.GetWorkflowArguments(filename);
        // The JSON path appends ".json" to the full file name, so Main.xaml is paired with
        // Main.xaml.json.
        return Task.FromResult((IReadOnlyCollection<WorkflowArgumentInfo>)WorkflowInformationHelper.GetAdditionalInfoFromJson(
            infos.ToList(), $"{filename}.json").ToList());
    }

    public async Task<IReadOnlyCollection<WorkflowArgumentInfo>> GetArgumentsFromCodeDocument(string codeDocumentPath)
    {
        // The provider factory is invoked here on every call, and the extra info comes from the
        // code document path plus ".json".
        return WorkflowInformationHelper.GetAdditionalInfoFromJson(await CodeArgumentParseUtil.GetArgumentsFromCodeDocumentWithSemanticInfo(codeDocumentPath, _semanticTypeProvider()), codeDocumentPath + ".json").ToList();
    }
}
