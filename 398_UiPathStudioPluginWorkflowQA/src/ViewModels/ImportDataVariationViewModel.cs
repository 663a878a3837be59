/*
 * View model for the dialog that picks a data variation file to import and, for Excel workbooks,
 * the sheet to read. SelectFile opens a file dialog, sets SelectedFile, and loads sheet names when
 * the Excel filter was chosen. The SelectedFile setter keeps a display value and a full
 * SelectedFilePath in step with the project directory. Import and Cancel only close the dialog
 * with true or false, leaving SelectedFilePath and SelectedSheet for whoever opened it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JetBrains.Annotations;
using UiPath.Studio.Contracts.Desktop;
using System.IO.Abstractions;
using System.Windows.Controls;
using UiPath.Project;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.QA.DataVariation;
using UiPath.Studio.Plugin.Workflow.QA.Dialogs;
using UiPath.Studio.Plugin.Workflow.QA.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.QA.Services;
using UiPath.Studio.Plugin.Workflow.QA.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.Plugin.Workflow.QA.ViewModels
{
    internal class ImportDataVariationViewModel : DialogViewModelBase
    {
        private readonly IExcelService _excelService;
        private readonly IProjectService _projectService;
        private readonly IDialogService _dialogService;
        private readonly IFileSystem _fileSystem;
        private string _selectedSheet;
        private string _selectedFile;
        private ObservableCollection<string> _availableSheets;
        /// <summary>
        /// Starts true and is reset to true on every SelectedFile assignment; within this class
        /// only a failed sheet read sets it false.
        /// </summary>
        private bool _canImportFile = true;

        internal delegate ImportDataVariationViewModel Factory();
        public ImportDataVariationViewModel(
             ICommandFactory commandFactory,
             IExcelService excelService,
             IDataVariationService dataVariationService,
             IProjectService projectService,
             IDialogService dialogService,
             IFileSystem fileSystem)
            : base(commandFactory)
        {
            this._excelService = excelService;
            this._projectService = projectService;
            this._dialogService = dialogService;
            this._fileSystem = fileSystem;

            // Seeded with at most 20 data variation paths already referenced by project test
            // cases, so they can be picked without browsing.
            this.ImportedFiles = new ObservableCollection<string>(
                dataVariationService.GetAllKnownDataVariationFiles(this._projectService.CurrentProject as IWorkflowProjectModel).Take(20));
            this.ImportCommand = commandFactory.CreateCommand(this.Import, this.CanImport);
            this.CancelCommand = commandFactory.CreateCommand(this.Cancel);
            this.SelectFileCommand = commandFactory.CreateCommand(this.SelectFile);
        }

        public Command CancelCommand { get; }

        public Command ImportCommand { get; }

        public Command SelectFileCommand { get; }

        public ObservableCollection<string> ImportedFiles { get; set; }

        public string SelectedSheet
        {
            get => this._selectedSheet;
            set => this.SetIfChanged(value, ref this._selectedSheet);
        }

        public ObservableCollection<string> AvailableSheets
        {
            get => this._availableSheets;
            set => this.SetIfChanged(value, ref this._availableSheets);
        }

        public bool CanImportFile
        {
            get => this._canImportFile;
            set => this.SetIfChanged(value, ref this._canImportFile);
        }

        public string SelectedFile
        {
            get => this._selectedFile;
            set
            {
                // Reset even when the value is unchanged, so choosing the same file again clears
                // an earlier sheet-read failure flag.
                this.CanImportFile = true;
                if (value != this._selectedFile)
                {
                    // The sheet is cleared on every change so that a sheet from a previous
                    // workbook is not applied to the new file.
                    this.SelectedSheet = null;
                    var projectDir = this._projectService.CurrentProject?.Directory;
                    // Example with project C:\Proj: an already imported .variations\a.json is
                    // shown as is and SelectedFilePath becomes C:\Proj\.variations\a.json;
                    // C:\Proj\data.xlsx is shown as data.xlsx with the full path kept; D:\x.xlsx
                    // is used as is for both.
                    if (this.ImportedFiles.Contains(value))
                    {
                        this._selectedFile = value;
                        this.SelectedFilePath = this._fileSystem.Path.Combine(projectDir, this._selectedFile);
                    }
                    else if (projectDir != null && projectDir.IsPathBaseOf(value))
                    {
                        this._selectedFile = value.GetPathRelativeTo(projectDir);
                        this.SelectedFilePath = value;
                    }
                    else
                    {
                        this._selectedFile = this.SelectedFilePath = value;
                    }

                    // The field is assigned directly, so the change is announced here, and
                    // ImportCommand is re-evaluated because CanImport depends on SelectedFile.
                    this.OnPropertyChanged();
                    this.ImportCommand?.RaiseCanExecuteChanged();
                }
            }
        }

        public string SelectedFilePath { get; private set; }

        [UsedImplicitly]
        public void Cancel()
        {
            this.RequestClose(false);
        }

        [UsedImplicitly]
        private void SelectFile()
        {
            var excelOptions = new PersistenceOptions
            {
                FileDescription = strings.ExcelFileDescription,
                Filters = new[] { "*.xlsx", "*.xlsm" }
            };

            var jsonOptions = new PersistenceOptions
            {
                FileDescription = strings.ImportedJsonDescription,
                Filters = new[] { "*.json" }
            };

            var options = new List<PersistenceOptions>
            {
                excelOptions,
                jsonOptions
            };

            var projectDir = this._projectService.CurrentProject?.Directory;
            var result = this._dialogService.ShowOpenDialog(strings.ImportDataVariationWindow_Title, options,
                out var selectedOptions, out var selectedFiles, projectDir);

            // Only a true result applies, so a cancelled dialog leaves the current selection, and
            // only the first selected file is used.
            if (result == true)
            {
                // SelectedFile is set before the sheets load because its setter clears
                // SelectedSheet and resets CanImportFile, which would undo the first-sheet choice
                // and any failure flag.
                this.SelectedFile = selectedFiles[0];
                // The dialog hands back the option object that was chosen, so reference equality
                // tells the Excel filter from the JSON one.
                if (ReferenceEquals(selectedOptions, excelOptions))
                {
                    this.InitAvailableSheets(selectedFiles[0]);
                }
            }
        }

        [UsedImplicitly]
        private void Import()
        {
            RequestClose(true);
        }

        /// <summary>
        /// Import is enabled by any non-empty SelectedFile.
        /// </summary>
        private bool CanImport()
        {
            return !string.IsNullOrEmpty(this.SelectedFile);
        }

        private void InitAvailableSheets(string excelPath)
        {
            var availableSheets = new List<string>();

            try
            {
                // The first sheet is preselected; a null or empty sheet list leaves SelectedSheet
                // null and AvailableSheets empty.
                var sheets = this._excelService.GetSheetsFromExcelFile(excelPath)?.ToList();

                if (sheets != null && sheets.Count > 0)
                {
                    availableSheets.AddRange(sheets);

                    this.SelectedSheet = sheets.FirstOrDefault();
                }
            }
            catch
            {
                // Disables import for this file; AvailableSheets is emptied.
                this.CanImportFile = false;
            }

            // A new collection replaces the old one so that the bound list refreshes through the
            // property change.
            this.AvailableSheets = new ObservableCollection<string>(availableSheets);
        }
    }
}
