/*
 * Writes FormsIdMap.json into the workflow project's execution install directory, mapping each
 * Studio form's metadata id to its path made relative to that directory. With no open project it
 * only traces a warning, and a project that is not a workflow project is rejected. When there are
 * no forms, an existing map is deleted instead. Duplicate ids abort generation.
 */
using System;
using System.Diagnostics;
using System.IO.Abstractions;
using System.Linq;
using System.Text;

using Newtonsoft.Json;

using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.Activities.Api.Forms;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Forms.Contracts;
using UiPath.Studio.Forms.LocalizationResources;
using UiPath.Studio.Forms.Shared.Services.Interfaces;

namespace UiPath.Studio.Forms.Services;

public class FormsIdMapGeneratorService : IFormsIdMapGeneratorService
{
    private readonly IFileSystem _fileSystem;
    private readonly IFormsRepository _formsRepositoryService;
    private readonly IProjectService _projectService;

    public FormsIdMapGeneratorService(IFormsRepository formsRepositoryService, IProjectService projectService, IFileSystem fileSystem)
    {
        _formsRepositoryService = formsRepositoryService;
        _projectService = projectService;
        _fileSystem = fileSystem;
    }

    public void Generate()
    {
        if (_projectService.CurrentProject == null)
        {
            Trace.TraceWarning($"Generate forms id map skipped, no project opened");
            return;
        }

        // This is thrown outside the try block, so it is not wrapped again.
        if (_projectService.CurrentProject is not IWorkflowProjectModel workflowProject)
            throw new NotSupportedException($"only supported for workflow project");

        try
        {
            var targetDir = workflowProject.InternalProject.ExecutionInstallDirectory;
            var idMapFilePath = _fileSystem.Path.Combine(targetDir, "FormsIdMap.json");
            var distinctForms = _formsRepositoryService.EnumerateForms(FormsSourceKind.Studio).GroupBy(f => f.Metadata.Id);
            // With no Studio forms, no file is written and any existing map is removed.
            if (!distinctForms.Any())
            {
                TryDeleteExistingMap(idMapFilePath);
                return;
            }

            // Only the first group holding two or more forms is reported, and its error details
            // list those forms' paths one per line. For example, if forms A and B both have id X,
            // the details are A's path, then B's path.
            var idsWithMoreThanOneForm = distinctForms.FirstOrDefault(g => g.Count() > 1);
            if (idsWithMoreThanOneForm != null)
            {
                var message = Resources.Error_FailedGenerateFormsExecutionData_DuplicateIds;
                var exception = new RecoverableException(message, null, null);
                exception.SetErrorDetails(string.Join(Environment.NewLine, idsWithMoreThanOneForm.Select(g => g.Path)));
                throw exception;
            }

            // Each group now holds a single form; forms whose Metadata or Id is null are left out
            // of the map.
            var registrations = distinctForms
                .Select(g => g.First())
                .Where(f => f.Metadata?.Id != null)
                .ToDictionary(f => f.Metadata.Id, f => f.Path.MakeRelative(targetDir));

            var serialized = JsonConvert.SerializeObject(registrations, Formatting.Indented);
            // The target directory is created first so the write works when it does not exist yet.
            _fileSystem.Directory.CreateDirectory(targetDir);
            _fileSystem.File.WriteAllText(idMapFilePath, serialized, Encoding.UTF8);
        }
        catch (Exception e)
        {
            // Every exception from the try block, the duplicate-id one included, is wrapped here
            // with the original kept as the inner exception.
            throw new RecoverableException(LocalizationResources.Resources.Error_FailedToInitializeBrowser, null, e);
        }
    }

    /// <summary>
    /// Deletion is best effort: errors are traced and swallowed, so they never stop Generate.
    /// </summary>
    private void TryDeleteExistingMap(string idMapFilePath)
    {
        try
        {
            if (!_fileSystem.File.Exists(idMapFilePath))
                return;

            _fileSystem.File.Delete(idMapFilePath);
        }
        catch (Exception e)
        {
            e.Trace();
        }
    }
}
