/*
 * Extends the new-item wizard model with test case options: an optional Json or Excel data
 * variation file, the Excel sheet to use, and a mock-creation flag. The constructor loads the
 * project's known variation files, registers a validation rule on VariationFile, and derives
 * SupportsMocking from the project's output type. Picking a file through SelectVariationFile sets
 * VariationFile. Its setter resets the sheet and validity and stores either a project-relative
 * path or the full path, and for Excel picks the sheets are then read. A failed sheet read marks
 * the data file invalid and re-runs validation so that CanImportFileValidation reports it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.Services;
using UiPath.Studio.Plugin.Workflow.QA.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Shared.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.Document
{
    /// <summary>
    /// The view model for adding new test cases
    /// </summary>
    public class NewTestCaseWizardViewModel : NewItemWizardViewModel
    {
        #region Fields

        private readonly IExcelService _excelService;
        private readonly IProjectService _projectService;
        private readonly IAppLauncherService _appLauncherService;
        private readonly IUrlService _urlService;
        private readonly IActivityMockingSyncService _activityMockingSyncService;

        /// <summary>
        /// Only a failed sheet read sets this to false, and every new VariationFile value sets it
        /// back to true.
        /// </summary>
        private bool _isValidDataFile = true;
        /// <summary>
        /// Maps a file kind to its extensions. The Excel and Json keys build the open-dialog
        /// filters, and the flattened values are the only extensions that validation accepts.
        /// </summary>
        private readonly Dictionary<string, IEnumerable<string>> _supportedFileTypes = new Dictionary<string, IEnumerable<string>>
        {
            { "Json", new[] { ".json" } },
            { "Excel" , new[] { ".xlsx", ".xlsm" } }
        };

        #endregion

        #region Constructors

        /// <summary>
        /// The constructor
        /// </summary>
        public NewTestCaseWizardViewModel(IDialogService fileDialogService,
            PathValidationRules locationValidation,
            IFileSystem fileSystem,
            IMessageBoxService messageBoxService,
            ICommandFactory commandFactory,
            IExcelService excelService,
            IDataVariationService dataVariationService,
            IProjectService projectService,
            IUrlService urlService,
            IActivityMockingSyncService activityMockingSyncService,
            string initialLocation = null)
            : base(fileDialogService, locationValidation, fileSystem, messageBoxService, initialLocation)
        {
            _excelService = excelService;
            _projectService = projectService;
            _urlService = urlService;
            _activityMockingSyncService = activityMockingSyncService;

            // Entries found in this list are treated by the VariationFile setter as already known
            // to the project and are combined with the project directory.
            ImportedFiles =
                new ObservableCollection<string>(
                    dataVariationService.GetAllKnownDataVariationFiles(_projectService.CurrentProject as IWorkflowProjectModel));

            // Registers CanImportFileValidation for VariationFile. InitAvailableSheets re-runs it
            // by that name after a failed read.
            AddRule(new ValidationRule(CanImportFileValidation), new[] { nameof(VariationFile) });

            SelectVariationFileCommand = commandFactory.CreateCommand(SelectVariationFile);
            OpenMockingDocumentationCommand = commandFactory.CreateCommand(OpenMockingDocumentation);

            // When the project is not a workflow project, SupportsMocking keeps its default of
            // false. Otherwise only library projects cannot mock.
            if (_projectService.CurrentProject is IWorkflowProjectModel wfProject)
            {
                SupportsMocking = wfProject.OutputType != OutputType.Library;
            }
        }
        #endregion


        private bool _supportsMocking;
        public bool SupportsMocking
        {
            get => _supportsMocking;
            private set => SetIfChanged(value, ref _supportsMocking);
        }

        private bool _createMock;
        public bool CreateMock
        {
            get => _createMock;
            set => SetIfChanged(value, ref _createMock);
        }

        /// <summary>
        /// The sync service is asked on every read, and the answer is not cached.
        /// </summary>
        public bool CanCreateMock => _activityMockingSyncService.CanMock();

        /// <summary>
        /// The command to select the variations file
        /// </summary>
        public Command SelectVariationFileCommand { get; }

        /// <summary>
        /// The command to open the mocking documentation.
        /// </summary>
        public Command OpenMockingDocumentationCommand { get; }

        /// <summary>
        /// Represents the list of variation files that are already imported in this project
        /// </summary>
        public ObservableCollection<string> ImportedFiles { get; set; }

        /// <summary>
        /// The selected sheet of the Excel file, if one was chosen.
        /// When importing a new Excel file as part of the test case, we have to choose which sheet to use.
        /// </summary>
        private string _selectedSheet = null;
        public string SelectedSheet
        {
            get => _selectedSheet;
            set => SetIfChanged(value, ref _selectedSheet);
        }
        
        /// <summary>
        /// Checks whether or not a data sheet was imported properly or not 
        /// </summary>
        public bool IsValidDataFile
        {
            get => _isValidDataFile;
            set => SetIfChanged(value, ref _isValidDataFile);
        }

        /// <summary>
        /// If an Excel is the data source for this test case, this property contains all it's sheets
        /// </summary>
        private ObservableCollection<string> _availableSheets;
        public ObservableCollection<string> AvailableSheets
        {
            get => _availableSheets;
            set => SetIfChanged(value, ref _availableSheets);
        }

        private string _variationFile;
        public string VariationFile
        {
            get
            {
                return _variationFile;
            }
            set
            {
                // Re-assigning the current value does nothing, so the chosen sheet and the
                // validity flag survive.
                if (value != _variationFile)
                {
                    // Every new file clears the sheet and validity first. SelectVariationFile sets
                    // the sheets again after this setter has run, so that order must stay.
                    SelectedSheet = null;
                    IsValidDataFile = true;
                    _variationFile = value;

                    // A null or empty value skips path resolution and only clears VariationFile.
                    if (!string.IsNullOrEmpty(_variationFile))
                    {
                        var projectDirectory = _projectService.CurrentProject?.Directory;

                        // A known project file keeps its given form, and its full path is built by
                        // combining it with the project directory.
                        if (ImportedFiles.Contains(value))
                        {
                            _variationFile = value;
                            VariationFileFullPath = _fileSystem.Path.Combine(projectDirectory, _variationFile);
                        }
                        else
                        {
                            // A path under the project directory is stored as returned by
                            // GetPathRelativeTo against that directory, while the full path keeps
                            // the chosen value.
                            if (projectDirectory != null && projectDirectory.IsPathBaseOf(value))
                            {
                                _variationFile = value.GetPathRelativeTo(projectDirectory);
                                VariationFileFullPath = value;
                            }
                            else
                            {
                                // A path outside the project, or any path when there is no project
                                // directory, is used unchanged for both properties.
                                VariationFileFullPath = value;
                            }
                        }
                    }

                    // Raised by hand because the backing field is assigned directly after
                    // normalisation rather than through SetIfChanged.
                    OnPropertyChanged(nameof(VariationFile));
                }
            }
        }
        
        /// <summary>
        /// The full path to the variation file
        /// </summary>
        public string VariationFileFullPath { get; private set; }

        /// <summary>
        /// Opens the dialog to select a variation file to be imported into this test case
        /// </summary>
        private void SelectVariationFile()
        {
            // Each extension becomes a wildcard filter; for example, Excel gives "*.xlsx" and
            // "*.xlsm".
            PersistenceOptions excelOption = new PersistenceOptions()
            {
                FileDescription = LocalizationResources.strings.ExcelFileDescription, Filters = _supportedFileTypes["Excel"].Select(x => $"*{x}").ToArray()
            };
            PersistenceOptions jsonOption = new PersistenceOptions()
            {
                FileDescription = LocalizationResources.strings.ImportedJsonDescription, Filters = _supportedFileTypes["Json"].Select(x => $"*{x}").ToArray()
            };

            List<PersistenceOptions> allSupportedFilesOption = new List<PersistenceOptions>() { excelOption, jsonOption };

            string projectDirectory = _projectService.CurrentProject?.Directory;

            // The dialog starts in the project directory. Only a result of exactly true applies
            // the choice, so false or null changes nothing.
            if (_fileDialogService.ShowOpenDialog(LocalizationResources.strings.ImportDataVariationWindow_Title, allSupportedFilesOption, out var chosenExt, out var chosenFiles,
                projectDirectory) == true)
            {
                // Only the first chosen file is used.
                VariationFile = chosenFiles[0];

                // The returned option is compared by reference with excelOption, so only Excel
                // picks load sheet names.
                if (chosenExt == excelOption)
                    InitAvailableSheets(chosenFiles[0]);
            }
        }

        ///Initialize the list with sheets for the Excel file
        private void InitAvailableSheets(string excelPath)
        {
            // Starts empty so that AvailableSheets is always replaced, even when the file has no
            // sheets or the read throws.
            List<string> allSheets = new List<string>();
            IsValidDataFile = true;
            try
            {
                // get all the sheet names
                var sheetsInFile = _excelService.GetSheetsFromExcelFile(excelPath)?.ToList();

                // A null or empty sheet list leaves SelectedSheet null without marking the file
                // invalid.
                if (sheetsInFile?.Count > 0)
                {
                    // add them to the list
                    allSheets.AddRange(sheetsInFile);

                    // pre-select the first one
                    SelectedSheet = sheetsInFile.FirstOrDefault();
                }
            }
            catch
            {
                // Any exception from the Excel read marks the file invalid and re-validates
                // VariationFile, so the wizard shows the error. The sheet list then ends up empty.
                IsValidDataFile = false;
                Validate(nameof(VariationFile));
            }

            AvailableSheets = new ObservableCollection<string>(allSheets);
        }

        /// <summary>
        /// Passes when no file is chosen. Otherwise the extension must be one of the supported ones
        /// and the last sheet read must not have failed; for example, "data.csv" fails and
        /// "data.json" passes. The property dictionary is not read.
        /// </summary>
        private ValidationResult CanImportFileValidation(Dictionary<string, object> prop)
        {
            var passValidationResult = new ValidationResult(ValidationStatus.Valid);
            var failValidationResult = new ValidationResult(ValidationStatus.Invalid, LocalizationResources.strings.NewTestCaseViewModel_InvalidVariationFile);

            if (string.IsNullOrEmpty(VariationFile))
                return passValidationResult;

            if (!_supportedFileTypes.Values.SelectMany(x => x).Contains(_fileSystem.Path.GetExtension(VariationFile)))
                return failValidationResult;

            if (!IsValidDataFile)
                return failValidationResult;

            return passValidationResult;
        }


        private void OpenMockingDocumentation()
        {
            // The documentation address, with its two format placeholders, is handed to the url
            // service unchanged.
            _urlService.OpenDocumentation(MockingDocumentationUrl);
        }

        private const string MockingDocumentationUrl = "https://docs.vendor.example/studio/lang-{0}/v20{1}/docs/mock-testing";
    }
}
