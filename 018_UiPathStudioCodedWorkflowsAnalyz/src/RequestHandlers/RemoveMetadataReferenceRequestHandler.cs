/*
 * Removes assembly references from the workspace after confirming that a project with the
 * requested name exists. Each requested path is matched against the metadata references of every
 * project in the current solution, and the first match in each project is removed. A removal that
 * throws adds a message and the loop continues; any collected message makes the response report
 * Success false.
 */
using Microsoft.CodeAnalysis;
using OmniSharp;
using OmniSharp.Mef;
using OmniSharp.Roslyn.Utilities;
using OmniSharp.Services;
using System;
using System.Collections.Generic;
using System.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using UiPath.Studio.CodedWorkflows.Analyzer.Requests;
using UiPath.Studio.CodedWorkflows.Analyzer.Responses;

namespace UiPath.Studio.CodedWorkflows.Analyzer.RequestHandlers
{
    /// <summary>
    /// Removes a given metadata reference from the project
    /// </summary>
    [OmniSharpHandler("/removemetadatareference", "UiPath")]
    [Shared]
    public class RemoveMetadataReferenceRequestHandler : IRequestHandler<RemoveMetadataReferenceRequest, RemoveMetadataReferenceResponse>
    {
        private readonly OmniSharpWorkspace _workspace;
        private readonly MetadataFileReferenceCache _metadataFileReferenceCache;

        [ImportingConstructor]
        public RemoveMetadataReferenceRequestHandler(OmniSharpWorkspace workspace, MetadataFileReferenceCache metadataFileReferenceCache)
        {
            _workspace = workspace;
            _metadataFileReferenceCache = metadataFileReferenceCache;
        }

        public async Task<RemoveMetadataReferenceResponse> Handle(RemoveMetadataReferenceRequest request)
        {
            // As with opening, a null list or missing name fails without a message and an empty
            // list fails with a localized one.
            if (request.AssemblyPaths is null || string.IsNullOrEmpty(request.ProjectName))
                return new RemoveMetadataReferenceResponse() { Success = false };

            if (request.AssemblyPaths.Length < 1)
                return new RemoveMetadataReferenceResponse() { Success = false, ErrorMessage = LocalizationResources.ExceptionMessages.OpenProject_NoAssemblyPaths };

            // Project names are compared with the ".csproj" suffix, which is how the open handler
            // names its project: "Main" becomes "Main.csproj".
            if (!request.ProjectName.EndsWith(".csproj"))
                request.ProjectName += ".csproj";

            var referenceHashSet = new HashSet<MetadataReference>(MetadataReferenceEqualityComparer.Instance);
            var errorMessageBuilder = new StringBuilder();

            // This check only decides whether to proceed; the removal loop below runs over every
            // project in the solution, not only the matched one.
            var matchedProject = _workspace?.CurrentSolution?.Projects?.FirstOrDefault(x => x.Name == request.ProjectName);

            if (matchedProject is null)
                return new RemoveMetadataReferenceResponse { Success = false, ErrorMessage = string.Format(LocalizationResources.ExceptionMessages.AddAssemblyReference_ProjectNotFound, request.ProjectName) };

            foreach (var assemblyPath in request.AssemblyPaths)
            {
                foreach (var project in _workspace?.CurrentSolution?.Projects)
                {
                    // Matching is by substring: a reference matches when its Display text occurs
                    // anywhere in the requested path. For path "C:\libs\Foo.dll", a reference
                    // displayed as "C:\libs\Foo.dll" matches. Only the first match in each project
                    // is removed.
                    var matchedReference = project.MetadataReferences.FirstOrDefault(x => assemblyPath.Contains(x.Display));

                    if (matchedReference != null)
                    {
                        try
                        {
                            _workspace.RemoveMetadataReference(project.Id, matchedReference);
                        }
                        catch (Exception ex)
                        {
                            // Only the exception's Message is kept, unlike the open handler, which
                            // records the full exception text.
                            errorMessageBuilder.AppendLine(string.Format(LocalizationResources.ExceptionMessages.RemoveAssemblyReference_FailedToRemove, matchedReference.Display, ex.Message));
                        }
                    }
                }
            }

            var errorMessage = errorMessageBuilder.ToString();

            if (string.IsNullOrEmpty(errorMessage))
                return new RemoveMetadataReferenceResponse() { Success = true };
            else
                return new RemoveMetadataReferenceResponse() { Success = false, ErrorMessage = errorMessage };
        }
    }
}
