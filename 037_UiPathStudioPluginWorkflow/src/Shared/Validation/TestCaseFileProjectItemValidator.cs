/*
 * Validates a project item that is a test case workflow. If the item's file exists in the project
 * directory but its named data variation file does not, the item fails with a localized error that
 * is also passed to the LogError hook. In every other case, including items that are not test
 * cases, validation goes to the project file validator service. CanValidate limits this validator
 * to items whose location has a workflow extension.
 */
using System.IO.Abstractions;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using ProjectItemBase = UiPath.Studio.App.Desktop.ProjectItems.ProjectItemBase;

namespace UiPath.Studio.Plugin.Workflow.Shared.Validation
{
    public class TestCaseFileProjectItemValidator : BaseValidator
    {
        private readonly IProjectItem _projectItem;
        private readonly IProjectService _projectService;
        private readonly IFileSystem _fileSystem;

        public TestCaseFileProjectItemValidator(IProjectItem projectItem, IProjectService projectService, IFileSystem fileSystem, IProjectFileValidatorService projectFileValidatorService)
            : base(projectItem.Name, () => projectItem.Location, projectFileValidatorService)
        {
            _projectItem = projectItem;
            _projectService = projectService;
            _fileSystem = fileSystem;
        }
        
        public override bool CanValidate(ValidationSettings validationSettings)
        {
            var location = Location;
            return location != null && location.HasWorkflowExtension();
        }

        public override Task<ItemValidationResult> Validate(ValidationSettings validationSettings, CancellationToken cancellationToken)
        {
            // All four conditions must hold to report a missing variation. A test case whose own
            // file is missing, or that has no variation file name, skips this check and goes to
            // the general validator.
            if (_projectItem is TestCaseFileProjectItem tcProjectItem
                && _fileSystem.File.Exists(System.IO.Path.Combine(_projectService.CurrentProject.Directory, ((ProjectItemBase)tcProjectItem).Location))
                && !string.IsNullOrEmpty(tcProjectItem.DataVariationFileName) 
                && !_fileSystem.File.Exists(System.IO.Path.Combine(_projectService.CurrentProject.Directory, tcProjectItem.DataVariationFileName)))
            {
                // The variation file name is inserted into the localized message.
                var error = string.Format(Workflow.Shared.LocalizationResources.strings.TestCase_HasMissingVariations, tcProjectItem.DataVariationFileName);
                LogError(error);
                return Task.FromResult(new ItemValidationResult(false, error));
            }
            
            return _projectFileValidatorService.Validate(Location, validationSettings, cancellationToken);
        }

        /// <summary>
        /// Called just before the failed result is returned. It does nothing here, and subclasses
        /// can override it to record the error.
        /// </summary>
        protected virtual void LogError(string errorDescription)
        {
        }
    }
}
