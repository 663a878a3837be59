/*
 * Repoints workflows that use a local execution template to the matching template shipped in an
 * installed library package. It reads the workflow and template-path pairs from the metadata
 * service, lists the package's templates for the current project's target framework, derives the
 * type name each local template should have inside the library, and assigns all matches in one
 * batch call. Any exception is traced and swallowed, so a failure never reaches the caller.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.Interfaces;
using UiPath.Studio.Workflow.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary
{
    /// <inheritdoc />
    internal class ExtractAsLibraryExecutionTemplatesService : IExtractAsLibraryExecutionTemplatesService
    {
        private readonly IProjectService _projectService;
        private readonly IExecutionTemplateMetadataService _executionTemplateMetadataService;
        private readonly IExecutionTemplateService _executionTemplateService;

        public ExtractAsLibraryExecutionTemplatesService(IProjectService projectService,
                                                         IExecutionTemplateMetadataService executionTemplateMetadataService,
                                                         IExecutionTemplateService executionTemplateService)
        {
            _projectService = projectService;
            _executionTemplateMetadataService = executionTemplateMetadataService;
            _executionTemplateService = executionTemplateService;
        }

        /// <inheritdoc />
        public async Task ReplaceWithPackageTemplates(string libraryProjectName, ProjectPackage installedPackage)
        {
            try
            {
                // The null-conditional call makes a null result and an empty list both end the
                // method before the project or the package is read.
                var workflowsWithLocalExecutionTemplates = _executionTemplateMetadataService.GetWorkflowsWithLocalExecutionTemplate()?.ToList();
                if (workflowsWithLocalExecutionTemplates == null || !workflowsWithLocalExecutionTemplates.Any())
                {
                    return;
                }

                var project = _projectService.CurrentProject as IWorkflowProjectModel;
                var executionTemplates = _executionTemplateService.GetPackageTemplates(installedPackage, project.TargetFramework).ToList();

                var toAssign = new System.Collections.Generic.List<(string filePath, Studio.Plugin.Workflow.Shared.FileTemplates.Models.ExecutionTemplateModel template)>();
                foreach (var (filePath, templatePath) in workflowsWithLocalExecutionTemplates)
                {
                    // The expected type name is the computed namespace and class name joined by a
                    // dot; for example, a namespace of "Lib.Templates" and a class of "Run" give
                    // "Lib.Templates.Run".
                    var typeName = $"{GenerateClassUtils.ComputeNamespace(templatePath, libraryProjectName)}.{GenerateClassUtils.ComputeClassName(templatePath)}";
                    // Only the segment after the last ';' of each package template path is
                    // compared, ignoring case: "x;Lib.Templates.Run" matches the example above, a
                    // path with no ';' is compared whole, and the first match wins.
                    var matchedTemplate = executionTemplates.FirstOrDefault(p => p.TemplatePath.Split(';').Last().Equals(typeName, StringComparison.OrdinalIgnoreCase));

                    // Workflows with no matching package template are left out of the batch and
                    // keep their local template.
                    if (matchedTemplate != null)
                    {
                        toAssign.Add((filePath, matchedTemplate));
                    }
                }

                // This runs even when no template matched, passing an empty list.
                await _executionTemplateMetadataService.SetExecutionTemplateForWorkflows(toAssign);
            }
            catch (Exception ex)
            {
                ex.Trace(nameof(ReplaceWithPackageTemplates));
            }
        }
    }
}
