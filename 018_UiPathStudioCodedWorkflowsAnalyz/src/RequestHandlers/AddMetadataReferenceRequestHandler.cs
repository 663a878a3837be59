/*
 * Serves the /addmetadatareference endpoint by turning each non-empty assembly path into a
 * metadata reference through the shared cache and adding every reference to every project in the
 * current solution. The named project must exist but is used only as a check. A path that fails to
 * load does not stop the others; its error is collected and the response reports Success false,
 * even though the references that did load were still added.
 */
using System;
using System.Collections.Generic;
using System.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using OmniSharp;
using OmniSharp.Mef;
using OmniSharp.Roslyn.Utilities;
using OmniSharp.Services;
using UiPath.Studio.CodedWorkflows.Analyzer.LocalizationResources;
using UiPath.Studio.CodedWorkflows.Analyzer.Requests;
using UiPath.Studio.CodedWorkflows.Analyzer.Responses;

namespace UiPath.Studio.CodedWorkflows.Analyzer.RequestHandlers;

[OmniSharpHandler("/addmetadatareference", "UiPath")]
[Shared]
public class AddMetadataReferenceRequestHandler : IRequestHandler<AddMetadataReferenceRequest, AddMetadataReferenceResponse>
{
    private readonly OmniSharpWorkspace _workspace;
    private readonly MetadataFileReferenceCache _metadataFileReferenceCache;

    [ImportingConstructor]
    public AddMetadataReferenceRequestHandler(OmniSharpWorkspace workspace, MetadataFileReferenceCache metadataFileReferenceCache)
    {
        _workspace = workspace;
        _metadataFileReferenceCache = metadataFileReferenceCache;
    }

    public Task<AddMetadataReferenceResponse> Handle(AddMetadataReferenceRequest request)
    {
        // A null path array or empty project name fails with no message, while an empty array gets
        // the localized one.
        if (request.AssemblyPaths == null || string.IsNullOrEmpty(request.ProjectName))
        {
            return Task.FromResult(new AddMetadataReferenceResponse { Success = false });
        }

        if (request.AssemblyPaths.Length == 0)
        {
            return Task.FromResult(new AddMetadataReferenceResponse { Success = false, ErrorMessage = ExceptionMessages.OpenProject_NoAssemblyPaths });
        }

        // For example "Main" becomes "Main.csproj", which is then compared against Project.Name.
        if (!request.ProjectName.EndsWith(".csproj"))
        {
            request.ProjectName = request.ProjectName += ".csproj";
        }
        
        // The comparer collapses references it treats as equal, so a path listed twice is added
        // once.
        var metadataReferences = new HashSet<MetadataReference>(MetadataReferenceEqualityComparer.Instance);
        var errorMessageBuilder = new StringBuilder();

        foreach (string assemblyPath in request.AssemblyPaths.Where(a => !string.IsNullOrEmpty(a)))
        {
            try
            {
                metadataReferences.Add(_metadataFileReferenceCache.GetMetadataReference(assemblyPath));
            }
            catch (Exception ex)
            {
                errorMessageBuilder.AppendLine($"Failed to load path {assemblyPath} in code analysis.{Environment.NewLine}{ex.ToString()}");
            }
        }

        // If no project matches, the method returns before adding anything and the collected load
        // errors are not reported.
        var project = _workspace?.CurrentSolution?.Projects?.FirstOrDefault(x => x.Name == request.ProjectName);

        if (project == null)
        {
            return Task.FromResult(new AddMetadataReferenceResponse { Success = false, ErrorMessage = string.Format(ExceptionMessages.AddAssemblyReference_ProjectNotFound, request.ProjectName) });
        }

        foreach (var reference in metadataReferences)
        {
            // References go to all projects, not just the matched one.
            foreach (var p in _workspace?.CurrentSolution.Projects)
            {
                _workspace.AddMetadataReference(p.Id, reference);
            }
        }

        var errorMessage = errorMessageBuilder.ToString();

        if (string.IsNullOrEmpty(errorMessage))
        {
            return Task.FromResult(new AddMetadataReferenceResponse { Success = true });
        }

        return Task.FromResult(new AddMetadataReferenceResponse { Success = false, ErrorMessage = errorMessage });
    }
}
