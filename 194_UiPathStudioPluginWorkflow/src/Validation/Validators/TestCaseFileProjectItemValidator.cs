/*
 * Validates a test case workflow item in two stages. For data-variation items it first checks that
 * the variation file named by the item exists under the project directory; if the file is absent,
 * it logs an error and returns a failure. Otherwise it hands the item's location to the shared
 * project file validator held by the base class. CanValidate limits the validator to locations
 * with a workflow extension. Errors go to the error service obtained once at construction.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Errors;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Validation;

namespace UiPath.Studio.Plugin.Workflow.Validation.Validators;

public sealed class TestCaseFileProjectItemValidator : BaseValidator
{
    private readonly IProjectItem _projectItem;
    private readonly IProjectService _projectService;
    private readonly IFileSystem _fileSystem;
    private readonly IErrorsService _errorService;

    public TestCaseFileProjectItemValidator(IProjectItem projectItem, IProjectService projectService, IFileSystem fileSystem, IProjectFileValidatorService projectFileValidatorService, Func<IErrorsService> errorServiceFactory)
        : base(projectItem.Name, () => projectItem.Location, projectFileValidatorService)
    {
        _errorService = errorServiceFactory() ?? throw new ArgumentNullException(nameof(errorServiceFactory));
        _projectItem = projectItem;
        _projectService = projectService;
        _fileSystem = fileSystem;
    }

    public override bool CanValidate(ValidationSettings validationSettings)
    {
        var location = Location;
        // A null location is rejected here, so an item without a location is never validated by
        // this class.
        return location is not null && location.HasWorkflowExtension();
    }

    public override Task<ItemValidationResult> Validate(ValidationSettings validationSettings, CancellationToken cancellationToken)
    {
        // The check short-circuits. Items that are not data-variation items, and variation items
        // whose file check passes, fall through to the shared file validation.
        if (_projectItem is IDataVariationProjectItem dataVariationProjectItem 
            && !HasValidVariationFile(_projectItem.Location, dataVariationProjectItem.DataVariationFileName, out var errorDescription))
        {
            return Task.FromResult(new ItemValidationResult(false, errorDescription, false));
        }
        
        return _projectFileValidatorService.Validate(Location, validationSettings, cancellationToken);
    }

    private bool HasValidVariationFile(string location, string dataVariationFileName, out string? errorDescription)
    {
        // The method fails only when all three conditions hold: the test case file exists, a
        // variation name is given, and that variation file is absent. Paths are relative to the
        // project directory, and the null-forgiving operator means a missing current project
        // throws. Example: the item is "Tests/A.xaml" and exists, and the variation is
        // "Data/A.xlsx" but is absent, so the error is returned. An empty variation name passes.
        if (_fileSystem.File.Exists(Path.Combine(_projectService.CurrentProject!.Directory, location))
            && !string.IsNullOrEmpty(dataVariationFileName)
            && !_fileSystem.File.Exists(Path.Combine(_projectService.CurrentProject!.Directory, dataVariationFileName)))
        {
            // The message names the variation file, but LogError files the entry under the item's
            // own Location.
            errorDescription = string.Format(strings.TestCase_HasMissingVariations, dataVariationFileName);
            LogError(errorDescription);
            return false;
        }

        // On success the out value is null, and Validate does not read it in that case.
        errorDescription = null;
        return true;
    }

    private void LogError(string errorDescription)
    {
        // The entry is attached to the test case item's Location rather than to the missing
        // variation file.
        ErrorSource source = ErrorSourceFactory.CreateErrorSource(errorDescription, Location, TraceLevel.Error);

        _errorService.AddError(source);
    }
}
