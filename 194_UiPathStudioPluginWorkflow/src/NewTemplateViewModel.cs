/*
 * View model for the dialog that saves a project as a custom template. It holds the template name,
 * label, icon, descriptions and default project name, and exposes length limits for binding.
 * DefaultProjectName is validated with the file-name rules and the project-name check. Name is
 * validated with the file-name rules plus an informational notice when a folder of that name
 * already exists in the custom templates folder. Finish asks a question in that case and stores a
 * yes as UserConfirmedSelection; when no such folder exists it confirms directly.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using UiPath.Shared;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Desktop;
using WorkflowLocalizationResources = UiPath.Studio.Plugin.Workflow.LocalizationResources;
using WorkflowSharedLocalizationResources = UiPath.Studio.Plugin.Workflow.Shared.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow
{
    public class NewTemplateViewModel : NotifyDataErrorInfoImpl
    {
        public NewTemplateViewModel(IPathConstants pathConstants, IFileSystem fileSystem, IMessageBoxService messageBoxService)
        {
            _pathConstants = pathConstants;
            _fileSystem = fileSystem;
            _messageBoxService = messageBoxService;
            // FinishButtonEnabled has no setter, so it is refreshed whenever validation errors
            // change.
            ErrorsChanged += (s, e) => { OnPropertyChanged("FinishButtonEnabled"); };

            InitializeRules();
        }

        #region Properties

        public bool UserConfirmedSelection { get; set; }

        /// <summary>
        /// A plain auto-property, so unlike the other properties it raises no change notification.
        /// </summary>
        public string TemplateDescription { get; set; }

        private string _dialogTitle;
        public string DialogTitle
        {
            get { return _dialogTitle; }
            set
            {
                SetIfChanged(value, ref _dialogTitle);
            }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                SetIfChanged(value, ref _description);
            }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                SetIfChanged(value, ref _title);
            }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                SetIfChanged(value, ref _name);
            }
        }

        private string _label;

        public string Label
        {
            get
            {
                return _label;
            }
            set
            {
                SetIfChanged(value, ref _label);
            }
        }
        private string _iconUri;
        public string IconUri
        {
            get { return _iconUri; }
            set
            {
                SetIfChanged(value, ref _iconUri);
            }
        }

        private string _defaultProjectName;
        public string DefaultProjectName
        {
            get => _defaultProjectName;
            set
            {
                SetIfChanged(value, ref _defaultProjectName);
            }
        }

        private string _defaultDescription;
        public string DefaultDescription
        {
            get => _defaultDescription;
            set
            {
                SetIfChanged(value, ref _defaultDescription);
            }
        }

        public bool FinishButtonEnabled => IsValid;

        /// <summary>
        /// This is 228 minus the length of the custom templates folder path, clamped to the range
        /// 1–100. For example, a 60-character folder gives 168, capped to 100; a 200-character
        /// folder gives 28; a 240-character folder gives -12, raised to 1.
        /// </summary>
        public int MaxNameLength => Math.Min(100, Math.Max(1, 228 - _pathConstants.CustomProjectTemplatesFolder.Length));
        public int MaxDescriptionLength => 500;
        public int MaxDefaultProjectName => 100;

        #endregion

        #region Methods

        public void Finish()
        {
            if (FolderExists())
            {
                // The result is compared with true, so any other answer or a dismissed box leaves
                // the selection unconfirmed.
                UserConfirmedSelection = _messageBoxService.ShowQuestion(WorkflowSharedLocalizationResources.strings.FolderExists_Question,
                    WorkflowLocalizationResources.strings.NewTemplateWizardTitle) == true;
            }
            else
            {
                UserConfirmedSelection = true;
            }
        }

        #endregion

        #region Overrides

        protected override IValidationResult DefaultResult => ValidationResult.EmptyResult;

        #endregion

        #region Private methods
        private void InitializeRules()
        {
            AddRule(FileNameValidationRules.GetRules(nameof(DefaultProjectName)), new List<string> { nameof(DefaultProjectName) });

            // The project-name check is applied to DefaultProjectName in addition to the generic
            // file-name rules.
            AddRule(new ValidationRule(x => NewProjectValidationRules.CheckProjectName(x, nameof(DefaultProjectName))), new List<string> { nameof(DefaultProjectName) });

            AddRule(FileNameValidationRules.GetRules(nameof(Name)), new List<string> { nameof(Name) });
            // Checks that Name is not an existing folder, using CheckIsEmpty.
            AddRule(new ValidationRule(x => CheckIsEmpty(x, nameof(Name))), new List<string> { nameof(Name) });
        }

        /// <summary>
        /// The parameters are ignored; the check reads the live Name through FolderExists. An
        /// exception is traced and becomes an InvalidData result carrying its message. Otherwise
        /// the existing-folder case yields the FolderExists warning at Information severity.
        /// </summary>
        private ValidationResult CheckIsEmpty(Dictionary<string, object> parameters, string fileNameMember)
        {
            var isEmpty = true;
            try
            {
                isEmpty = !FolderExists();
            }
            catch (Exception e)
            {
                e.Trace();
                return new ValidationResult(ValidationStatus.InvalidData, e.Message);
            }

            return new ValidationResult(isEmpty.ToValidationStatus(), WorkflowSharedLocalizationResources.strings.FolderExists_Warning,
                ValidationSeverity.Information);
        }

        /// <summary>
        /// Rules see trimmed values, while FolderExists combines the untrimmed Name.
        /// </summary>
        protected override Dictionary<string, object> GetPropertiesValues() => new Dictionary<string, object>
        {
            {nameof(DefaultProjectName), DefaultProjectName?.Trim()},
            {nameof(Name), Name?.Trim() }
        };

        private bool FolderExists()
        {
            // Only the custom templates folder is checked, so an existing template folder is
            // detected by its name alone.
            var path = _fileSystem.Path.Combine(_pathConstants.CustomProjectTemplatesFolder, Name);
            return _fileSystem.Directory.Exists(path);
        }
        #endregion

        #region Fields
        private readonly IPathConstants _pathConstants;
        private readonly IFileSystem _fileSystem;

        private readonly IMessageBoxService _messageBoxService;
        #endregion
    }
}
