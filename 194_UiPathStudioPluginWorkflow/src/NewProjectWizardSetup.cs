/*
 * Prepares the new-item wizard view model for creating a project from a template, and later copies
 * the user's choices back into the template. Setup runs first: it fills in titles, descriptions,
 * the persistence flag and the expression language, registers a combined Name/Location validation
 * rule, and proposes a project name that does not clash with a folder in the default project
 * folder. Apply runs after the wizard: it sets Destination to Location combined with Name when
 * that path can be built, then copies the language, description and persistence choices. The
 * default folder comes from the plugin settings, falling back to a path constant when the setting
 * is empty.
 */
using System;
using System.IO.Abstractions;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Shared.Governance;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;
using WorkflowLocalizationResources = UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow
{
    public class NewProjectWizardSetup : INewProjectWizardSetup
    {
        private readonly IWorkflowGovernanceService _workflowGovernanceService;
        private readonly IFileSystem _fileSystem;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IPathConstants _pathConstants;
        private readonly ISettingsService _settingsService;

        private readonly NewItemWizardFileSystemService _fileSystemUtils;
        private readonly Func<NewProjectValidationRules> _newProjectValidationFactory;
        private readonly IProfile _profile;

        public NewProjectWizardSetup(IWorkflowGovernanceService workflowGovernanceService, IFileSystem fileSystem, ISettingsService settingsService,
            IPathConstants pathConstants, IMessageBoxService messageBoxService, Func<NewProjectValidationRules> newProjectValidationFactory, IProfile profile)
        {
            _workflowGovernanceService = workflowGovernanceService;
            _fileSystem = fileSystem;
            _settingsService = settingsService;
            _pathConstants = pathConstants;
            _messageBoxService = messageBoxService;
            _newProjectValidationFactory = newProjectValidationFactory;
            // Built here rather than injected, so it uses the same IFileSystem as the rest of this
            // class.
            _fileSystemUtils = new NewItemWizardFileSystemService(_fileSystem);
            _profile = profile;
        }

        public void Apply(ProjectTemplate projectTemplate, INewItemWizardViewModel wizardModel)
        {
            // If the path cannot be built, Destination keeps its previous value, but the remaining
            // properties are still copied.
            if (TryGetPath(wizardModel, GetFolderPath, out var path))
            {
                projectTemplate.Destination = path;
            }

            projectTemplate.ExpressionLanguage = wizardModel.ExpressionLanguage;
            projectTemplate.ProjectDescription = wizardModel.Description;
            projectTemplate.SupportsPersistence = wizardModel.SupportsPersistence;
        }

        public string GetDefaultProjectFolder()
        {
            var settings = _settingsService.GetSettingObject<WorkflowPluginSettings>();
            // A null or empty setting falls back to the path constant.
            return string.IsNullOrEmpty(settings.DefaultProjectFolder) ? _pathConstants.DefaultProjectFolder : settings.DefaultProjectFolder;
        }

        public void Setup(ProjectTemplate projectTemplate, INewItemWizardViewModel wizardModel)
        {
            var defaultProjectFolder = GetDefaultProjectFolder();

            // An explicit NewTemplateTitle wins. Otherwise the title is formatted from the
            // template name.
            var title = projectTemplate.NewTemplateTitle ?? string.Format(WorkflowLocalizationResources.strings.NewProjectWizardTitleTemplate, projectTemplate.TemplateName);
            var transferSupportsPersistence = projectTemplate.SupportsPersistence;

            var showLanguageChoice = false;
            if (_profile.GetFlag("EnableCSharp"))
            {
                // The language choice applies only when the EnableCSharp profile flag is set, the
                // template asks for it, and the template is not user-defined.
                showLanguageChoice = projectTemplate.ShowExpressionLanguageSelection && !projectTemplate.IsUserDefined;
            }
            wizardModel.DialogTitle = title;
            wizardModel.Title = title;
            wizardModel.TemplateDescription = projectTemplate.TemplateDescription;
            wizardModel.Description = projectTemplate.ProjectDescription;
            wizardModel.ShowDescription = true;
            wizardModel.ShowLanguageSelection = showLanguageChoice && _workflowGovernanceService.DefaultProjectLanguage.AllowEdit;
            // When the language choice applies, the governance default replaces the template's
            // language even if AllowEdit is false. In that case the selector is hidden and the
            // user cannot change the value.
            wizardModel.ExpressionLanguage = showLanguageChoice ? _workflowGovernanceService.DefaultProjectLanguage.Value : projectTemplate.ExpressionLanguage;
            wizardModel.SupportsPersistence = transferSupportsPersistence;

            var validationRule = _newProjectValidationFactory().WithArguments(nameof(wizardModel.Name), nameof(wizardModel.Location));

            wizardModel.AddRule(validationRule, new[] { nameof(wizardModel.Name), nameof(wizardModel.Location) }, new[] { nameof(wizardModel.Name) });
            // DefaultName falls back to TemplateName when it is null.
            var defaultName = projectTemplate.DefaultName ?? projectTemplate.TemplateName;
            // The proposed name is checked against folders in the default project folder, not
            // against the model's Location, which Setup does not set.
            wizardModel.Name = _fileSystemUtils.GetAvailableProjectName(defaultProjectFolder, defaultName);
        }

        private string GetFolderPath(INewItemWizardViewModel model) => _fileSystem.Path.Combine(model.Location, model.Name);

        /// <summary>
        /// Has three outcomes. An exception shows an error box and returns false with a null path.
        /// A null or empty path returns false. Any other path returns true.
        /// </summary>
        private bool TryGetPath(INewItemWizardViewModel model, Func<INewItemWizardViewModel, string> pathGetMethod, out string path)
        {
            try
            {
                path = pathGetMethod(model);
                if (string.IsNullOrEmpty(path))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                _messageBoxService.ShowError(exception: ex);
                path = null;
                return false;
            }

            return true;
        }
    }
}
