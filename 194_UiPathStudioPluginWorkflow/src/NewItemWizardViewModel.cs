/*
 * View model behind the new-item dialog. It holds the name, location, extension, descriptions and
 * expression language, and validates Name and Location through rules registered at construction.
 * Validity is exposed as FinishButtonEnabled. A folder-picker command writes the chosen path to
 * Location. Finish trims the name, normalises the location and creates the directory, and only
 * then sets UserConfirmedSelection. Callers should therefore rely on that flag, or on Finish's
 * return value, to decide whether to proceed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Abstractions;
using UiPath.Project;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using WorkflowLocalizationResources = UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow
{
    public class NewItemWizardViewModel : NotifyDataErrorInfoImpl, INewItemWizardViewModel, IAddDataErrorInfoRule
    {
        public NewItemWizardViewModel(IDialogService fileDialogService,
            PathValidationRules locationValidation,
            IFileSystem fileSystem,
            IMessageBoxService messageBoxService,
            string initialLocation = null)
        {
            // Only the dialog service is null-checked. The file system and message box service are
            // stored as given and are first used in Finish.
            _fileDialogService = fileDialogService ?? throw new ArgumentNullException(nameof(fileDialogService));
            _fileSystem = fileSystem;
            _messageBoxService = messageBoxService;
            _initialLocation = initialLocation;

            // Location starts at the initial location. _initialLocation is also kept separately,
            // so the folder picker reopens there even after the user has changed Location.
            _location = initialLocation;

            ShowDialogCommand = new Command(ShowDialogExecute, null)
                .WithAnalytics("ShowNewItemWizardDialog");

            // FinishButtonEnabled is computed from IsValid and has no setter. Raising its change
            // notification whenever validation errors change keeps a bound button in sync.
            ErrorsChanged += (s, e) => { OnPropertyChanged("FinishButtonEnabled"); };

            _locationValidation = locationValidation;

            // Must run after _locationValidation is assigned, because InitializeRules reads it.
            InitializeRules();
        }

        #region Properties

        public Command ShowDialogCommand { get; }

        public bool UserConfirmedSelection { get; set; }
        public string FinishButtonLabel { get; set; } = WorkflowLocalizationResources.strings.NewItemWizardWindow_CreateButton_Text;

        private string _templateDescription;
        public string TemplateDescription
        {
            get { return _templateDescription; }
            set
            {
                SetIfChanged(value, ref _templateDescription);
            }
        }

        private bool _showDescription;
        public bool ShowDescription
        {
            get { return _showDescription; }
            set
            {
                _showDescription = value;
                OnPropertyChanged("ShowDescription");
            }
        }

        private string _dialogTitle;
        public string DialogTitle
        {
            get { return _dialogTitle; }
            set
            {
                _dialogTitle = value;
                OnPropertyChanged("DialogTitle");
            }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        private bool _supportsPersistence;
        public bool SupportsPersistence
        {
            get { return _supportsPersistence; }
            set
            {
                SetIfChanged(value, ref _supportsPersistence);
            }
        }

        private string _location;
        public string Location
        {
            get { return _location; }
            set
            {
                _location = value;
                OnPropertyChanged("Location");
            }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        private string _extension;
        public string Extension
        {
            get { return _extension; }
            set
            {
                _extension = value;
                OnPropertyChanged("Extension");
            }
        }

        private ExpressionLanguage _expressionLanguage;
        public ExpressionLanguage ExpressionLanguage
        {
            get => _expressionLanguage;
            set
            {
                _expressionLanguage = value;
                OnPropertyChanged("ExpressionLanguage");
            }
        }

        public bool ShowLanguageSelection { get; set; }
        /// <summary>
        /// Only refreshed through the ErrorsChanged handler registered in the constructor.
        /// </summary>
        public bool FinishButtonEnabled => IsValid;

        #endregion

        #region Methods

        /// <summary>
        /// Returns false and leaves UserConfirmedSelection unchanged when the location directory
        /// cannot be created. In that case the error has already been shown by
        /// TryEnsureLocationExists.
        /// </summary>
        public virtual bool Finish()
        {
            Name = Name?.Trim();
            // Location is normalised before the directory is created, so the folder created
            // matches the value later read from Location.
            Location = _fileSystem.TrimSpacesInNewDirectories(Location);

            if (!TryEnsureLocationExists())
            {
                return false;
            }

            UserConfirmedSelection = true;

            return true;
        }

        #endregion

        #region Overrides

        protected override IValidationResult DefaultResult => ValidationResult.EmptyResult;

        #endregion

        #region Helper Methods

        private void ShowDialogExecute()
        {
            // A supplied initial location takes precedence over the current Location as the folder
            // the picker opens in.
            var initialDialogLocation = _initialLocation ?? _location;
            // The result is compared with true, so a cancelled or dismissed picker leaves Location
            // unchanged.
            if (_fileDialogService.ShowSelectFolderDialog(Title, initialDialogLocation, out var path) == true)
            {
                Location = path;
            }
        }

        protected readonly IDialogService _fileDialogService;
        protected readonly IFileSystem _fileSystem;
        private readonly IMessageBoxService _messageBoxService;
        private readonly PathValidationRules _locationValidation;
        private readonly string _initialLocation;

        private void InitializeRules()
        {
            // Name is checked with the shared file-name rules. Location uses the injected path
            // rules, bound to the Location property.
            AddRule(FileNameValidationRules.GetRules(nameof(Name)), new List<string> { nameof(Name) });
            AddRule(_locationValidation.WithArguments(nameof(Location)), new List<string> { nameof(Location) }, true);
        }

        private bool TryEnsureLocationExists()
        {
            try
            {
                _fileSystem.Directory.CreateDirectory(Location);
            }
            catch (Exception e)
            {
                // The exception is passed to the error box together with a fixed "cannot create
                // folder" message and the dialog Title.
                _messageBoxService.ShowError(UiPath.Studio.App.LocalizationResources.ExceptionMessages.CannotCreateFolder, Title, e);
                return false; // no need to display another dialog if this one fails
            }

            return true;
        }

        /// <summary>
        /// Validation rules receive trimmed copies of the values, so surrounding spaces do not fail
        /// validation even though Name itself is only trimmed in Finish. Null values stay null.
        /// </summary>
        protected override Dictionary<string, object> GetPropertiesValues() => new Dictionary<string, object>
        {
            {nameof(Name), Name?.Trim()},
            {nameof(Location), Location?.Trim()},
            {nameof(Extension), Extension?.Trim()}
        };

        #endregion
    }
}
