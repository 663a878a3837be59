/*
 * Backs the template-info page of the publish wizard. The constructor fills the editable fields
 * from the workflow project and its template data, creates the predefined template publish folder
 * if one is configured, and registers validation rules for the name and the icon URL. Validation
 * errors drive IsValid, which CanSave returns; Save then copies the edited values back into the
 * template data, the project and the publish settings, renaming the project only when the name
 * changed. MaxNameLength keeps names within the path budget: a 150-character templates folder
 * gives 228 − 150 = 78, a folder of 128 characters or fewer gives the cap of 100, and one of 227
 * or more gives 1.
 */
using System;
using System.ComponentModel;
using System.IO.Abstractions;
using System.Windows.Input;
using UiPath.Project.ProjectData;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Publish.Services;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Shared.Publish.Models;
using System.Collections.Generic;
using LocalizationResources = UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.Publish.ViewModels
{
    internal class TemplateInfoViewModel : BasePublishWizardPageViewModel, ITemplateInfoViewModel
    {
        private string                          _description;
        private string                          _defaultProjectDescription;
        private string                          _defaultProjectName;
        private string                          _templateIconUrl;
        private string                          _templateName;
        private readonly IWorkflowProjectModel                             _workflowProject;
        private readonly IPublishSettingsHistoryService                    _publishHistoryService;
        private readonly IFileSystem _fileSystem;
        private readonly IPathConstants _pathConstants;
        private readonly IPublishSettings _publishSettings;

        /// <summary>
        /// Calculate the limit based on the path lenght maximum of 228
        /// </summary>
        public int MaxNameLength => Math.Min(100, Math.Max(1, 228 - _pathConstants.CustomProjectTemplatesFolder.Length));

        /// <summary>
        /// Maximum length of the template description
        /// </summary>
        public int MaxDescriptionLength => 500;

        /// <summary>
        /// Maximum length of the default project name
        /// </summary>
        public int MaxDefaultProjectName => 100;

        public TemplateInfoViewModel(IPublishContext publishContext, 
            ICommand clearHistoryCommand,
            ICommandFactory commandFactory,
            IShortcutService shortcutService,
            IPublishSettingsHistoryService publishHistoryService,
            IFileSystem fileSystem,
            IPathConstants pathConstants)
            : base(publishContext, clearHistoryCommand, commandFactory, shortcutService)
        {
            Title = SideBarTitle = LocalizationResources.strings.PublishWizard_TemplateInfo_Caption;
            // Page and sidebar descriptions are cleared here; the template's own description is
            // held in TemplateDescription instead.
            SideBarDescription = Description = null;

            _workflowProject = publishContext.Project;
            _publishSettings = publishContext.Model;
            _publishHistoryService = publishHistoryService;
            _fileSystem = fileSystem;
            _pathConstants = pathConstants;

            TemplateName = _workflowProject.DisplayName;
            TemplateDescription = _workflowProject.Description;

            var template = _workflowProject.TemplateProjectData;
            // A null template description falls back to the project description; an empty string
            // is kept as is.
            DefaultProjectDescription = template.DefaultProjectDescription ?? _workflowProject.Description;
            DefaultProjectName = template.DefaultProjectName;

            // Unlike the description, the name also falls back for empty and whitespace-only
            // values.
            if (string.IsNullOrWhiteSpace(DefaultProjectName))
            {
                DefaultProjectName = _workflowProject.DisplayName;
            }

            // Held as text so the user can type an invalid URL, which CheckUrl then reports.
            TemplateIconUrl = _workflowProject.PublishData.IconUrl?.ToString();

            // Runs in the constructor, so the folder is created as soon as the page is built.
            EnsureDefaultPublishLocation();

            AddRule(new ValidationRule(input => CheckTemplateName()), new []
            {
                nameof(TemplateName)
            });

            AddRule(new ValidationRule(input => CheckUrl()), new []
            {
                nameof(TemplateIconUrl)
            });

            ErrorsChanged += TemplateInfoViewModel_ErrorsChanged;
        }

        /// <summary>
        /// Template name/title viewmodel property
        /// </summary>
        public string TemplateName
        {
            get => _templateName;
            set => SetIfChanged(value, ref _templateName);
        }

        /// <summary>
        /// Template icon url viewmodel property
        /// </summary>
        public string TemplateIconUrl
        {
            get => _templateIconUrl;
            set => SetIfChanged(value, ref _templateIconUrl);
        }

        /// <summary>
        /// Template description viewmodel property
        /// </summary>
        public string TemplateDescription
        {
            get => _description;
            set => SetIfChanged(value, ref _description);
        }

        /// <summary>
        /// Default project name viewmodel property
        /// </summary>
        public string DefaultProjectName
        {
            get => _defaultProjectName;
            set => SetIfChanged(value, ref _defaultProjectName);
        }

        /// <summary>
        /// Default project description viewmodel property
        /// </summary>
        public string DefaultProjectDescription
        {
            get => _defaultProjectDescription;
            set => SetIfChanged(value, ref _defaultProjectDescription);
        }

        private void TemplateInfoViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            // IsValid depends on the current validation errors, so any change to them is announced
            // to the binding.
            OnPropertyChanged(nameof(IsValid));
        }

        private void EnsureDefaultPublishLocation()
        {
            // Any failure while reading the location or creating the folder is traced and
            // swallowed, so it cannot stop the page from being built.
            try
            {
                var publishHistory = _publishHistoryService.GetPredefinedCustomPublishLocation(PublishOutputType.Template);
                // Nothing is created when there is no predefined location or its URI is empty.
                if (!string.IsNullOrEmpty(publishHistory?.PublishUri))
                {
                    _fileSystem.Directory.CreateDirectory(publishHistory.PublishUri);
                }
            }
            catch (Exception e)
            {
                e.Trace(nameof(EnsureDefaultPublishLocation));
            }
        }

        public override bool CanSave()
        {
            return IsValid;
        }
        
        public override void Save()
        {
            //// Getting the data.
            var template = _workflowProject.TemplateProjectData;
            // Written back unconditionally, so clearing a field on the page stores the cleared
            // value.
            template.DefaultProjectDescription = DefaultProjectDescription;
            template.DefaultProjectName = DefaultProjectName;
            ((PublishSettings)Model).PackageTitle = TemplateName;

            // Rename runs only when the name actually differs from the current display name.
            if (_workflowProject.DisplayName != TemplateName)
            {
                _workflowProject.Rename(TemplateName);
            }

            _workflowProject.Description = TemplateDescription;

            // The same description goes to both the project and the package settings.
            _publishSettings.PackageDescription = TemplateDescription;

            //// The template icon is set only for a valid absolute URL.
            if (_templateIconUrl != null && Uri.TryCreate(_templateIconUrl, UriKind.Absolute, out var publishUri))
            {
                // An empty or relative icon URL leaves the existing project icon in place instead
                // of clearing it.
                _workflowProject.PublishData.IconUrl = publishUri;
            }
        }

        private IValidationResult CheckTemplateName()
        {
            // An empty name gives an Invalid result with a message; whitespace-only names pass
            // this check.
            if (string.IsNullOrEmpty(TemplateName))
                return new ValidationResult(ValidationStatus.Invalid, LocalizationResources.strings.NewTemplateWizard_TemplateNameIsEmpty, ValidationSeverity.Warning);

            return new ValidationResult(ValidationStatus.Valid, ValidationSeverity.Warning);
        }

        private IValidationResult CheckUrl()
        {
            // An empty icon URL is allowed.
            if (string.IsNullOrEmpty(TemplateIconUrl))
                return new ValidationResult(ValidationStatus.Valid, ValidationSeverity.Warning);
            
            // Relative or malformed text, such as images/icon.png, is rejected here before a Uri
            // is constructed below.
            if (!Uri.IsWellFormedUriString(TemplateIconUrl, UriKind.Absolute))
                return new ValidationResult(ValidationStatus.Invalid, LocalizationResources.strings.NewTemplateWizard_IconUrlInvalid, ValidationSeverity.Warning);

            var uriAbsolute = new Uri(TemplateIconUrl, UriKind.Absolute);

            if (uriAbsolute.IsFile)
                return new ValidationResult(ValidationStatus.Invalid, LocalizationResources.strings.TemplateInfoViewModel_IconUrlLocalFile, ValidationSeverity.Warning);

            return new ValidationResult(ValidationStatus.Valid, ValidationSeverity.Warning);
        }

        /// <summary>
        /// Only TemplateIconUrl is placed in this dictionary; the other fields are left out.
        /// </summary>
        protected override System.Collections.Generic.Dictionary<string, object> GetPropertiesValues()
        {
            return new System.Collections.Generic.Dictionary<string, object>
            {
                { nameof(TemplateIconUrl), TemplateIconUrl },
            };
        }
    }
}
