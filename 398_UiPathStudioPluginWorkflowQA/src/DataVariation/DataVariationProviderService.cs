/*
 * Manages data variations for test cases. A dialog picks an Excel file and sheet, the data
 * variation service imports it into a file given the project directory, and the file's path is
 * stored on the test case's file info. The first variation is then added to the test case document
 * as arguments. Removal clears the stored path and deletes the variation through the service, and
 * each change ends with a save and a tree refresh.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.QA.Dialogs;
using UiPath.Studio.Plugin.Workflow.QA.Services;
using UiPath.Studio.Plugin.Workflow.QA.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.ViewModels;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project;
using UiPath.Studio.Shared;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.QA.Extensions;

namespace UiPath.Studio.Plugin.Workflow.QA.DataVariation
{
    internal class DataVariationProviderService : IDataVariationProviderService
    {
        private readonly ImportDataVariationViewModel.Factory _importExcelDataViewModelFactory;
        private readonly IWindowFactory _windowFactory;
        private readonly IProjectService _projectService;
        private readonly IProjectUIService _projectUIService;
        private readonly IDataVariationService _dataVariationService;
        private readonly IInputArgumentsProvider _argumentsProvider;
        private readonly IDocumentService _documentService;
        private readonly IApplicationStateService _applicationStateService;

        public DataVariationProviderService(ImportDataVariationViewModel.Factory importExcelDataViewModelFactory, IWindowFactory windowFactory, IExcelService excelService, IFileSystem fileSystem, IProjectService projectService, IProjectUIService projectUIService, IDataVariationService dataVariationService, IInputArgumentsProvider argumentsProvider, IDocumentService documentService, IApplicationStateService applicationStateService)
        {
            _importExcelDataViewModelFactory = importExcelDataViewModelFactory;
            _windowFactory = windowFactory;
            _projectService = projectService;
            _projectUIService = projectUIService;
            _dataVariationService = dataVariationService;
            _argumentsProvider = argumentsProvider;
            _documentService = documentService;
            _applicationStateService = applicationStateService;
        }

        /// <summary>
        /// Shows the import dialog and returns the chosen file and sheet. A cancelled dialog gives
        /// (null, null), and so does a null dialog result, which is treated as false.
        /// </summary>
        public (string inputFile, string inputSheet) GetNewDataVariationSource()
        {
            var viewModel = _importExcelDataViewModelFactory.Invoke();

            var result = _windowFactory.ShowDialog<ImportDataVariationWindow>(viewModel) ?? false;

            return !result
                ? (null, null)
                : (viewModel.SelectedFilePath, viewModel.SelectedSheet);
        }

        public async Task AddDataVariation(IProjectItem projectItem)
        {            
            var (inputFile, inputSheet) = GetNewDataVariationSource();
                        
            // A null file means the dialog was cancelled, so nothing is imported or changed.
            if (inputFile == null)
            {
                return;
            }

            // This is null when the current project is not a workflow project model, and the
            // import service receives that null as it is.
            var projectDirectory = (_projectService.CurrentProject as IWorkflowProjectModel)?.Directory;

            var dataVariationPath = _dataVariationService.ImportDataVariation(inputFile, inputSheet, projectDirectory);

            await AddDataVariationToDocument(dataVariationPath, projectItem.Location);

            await UpdateProjectTree(new List<IProjectItem> { projectItem });
        }

        /// <summary>
        /// Opens the test case document first. If the project can be edited, it then stores the
        /// path on the test case's file info and saves. Arguments are added even when editing is
        /// not allowed, as long as the path is non-empty.
        /// </summary>
        public async Task AddDataVariationToDocument(string dataVariationFilePath, string projectItemPath)
        {
            var testCaseDocument = await _documentService.OpenAsync(new OpenInformation { Path = projectItemPath });

            var workflowProject = _projectService.CurrentProject as IWorkflowProjectModel;

            if (workflowProject != null && _applicationStateService.CanEditProject())
            {
                var projectFileInfo = workflowProject.GetFileInfo(projectItemPath);
                // An existing test case entry is updated in place, and a new entry is added when
                // there is none. An entry of any other file info type is left unchanged, but the
                // project is still saved.
                switch (projectFileInfo)
                {
                    case TestCaseFileInfo testCaseFileInfo:
                        testCaseFileInfo.DataVariationFilePath = dataVariationFilePath;
                        break;
                    case null:
                        workflowProject.AddFileInfo(new TestCaseFileInfo(projectItemPath, dataVariationFilePath));
                        break;
                }

                await _projectService.SaveAsync(_projectService.CurrentProject);

            }

            // A null or empty path skips argument extraction, so only the file info is updated.
            if (!string.IsNullOrEmpty(dataVariationFilePath))
            {
                var variationData=_dataVariationService.ExtractFirstVariationFromJson(dataVariationFilePath);
                await _argumentsProvider.AddArgumentsToDocument(variationData, testCaseDocument as IWorkflowDocument);
            }
        }

        /// <summary>
        /// Clears the stored path before the service removes the old file, so the file info no
        /// longer points at it. Items without a test case entry skip both steps but still refresh
        /// the tree. When editing is not allowed, nothing happens.
        /// </summary>
        public async Task RemoveDataVariation(IProjectItem projectItem)
        {
            var workflowProject = _projectService.CurrentProject as IWorkflowProjectModel;

            if (workflowProject != null && _applicationStateService.CanEditProject())
            {
                if (workflowProject.GetFileInfo(projectItem.Location) is TestCaseFileInfo testCaseFileInfo)
                {
                    var testCaseToRemove = testCaseFileInfo.DataVariationFilePath;
                    testCaseFileInfo.DataVariationFilePath = null;
                    _dataVariationService.RemoveDataVariation(workflowProject, testCaseToRemove);
                }

                await UpdateProjectTree(new List<IProjectItem> { projectItem });
            }

        }

        public bool CanAddDataVariation(IProjectItem projectItem)
        {
            if (_projectService.CanEditProject())
            {
                // Adding is allowed only for a test case item that has no data variation file name
                // yet, and only while the project is editable; any other item gives false.
                return projectItem is TestCaseFileProjectItem tcfpi && string.IsNullOrEmpty(tcfpi.DataVariationFileName);
            }
            return false;
        }

        public bool CanRemoveDataVariation(IProjectItem projectItem)
        {
            if (_projectService.CanEditProject())
            {
                // The mirror of CanAddDataVariation: the test case item must already have a data
                // variation file name.
                return projectItem is TestCaseFileProjectItem tcfpi && !string.IsNullOrEmpty(tcfpi.DataVariationFileName);
            }
            return false;
        }

        /// <summary>
        /// Saves the project, refreshes the whole tree and then refreshes the given items. Any
        /// exception is traced and swallowed, so the caller's await completes even when saving or
        /// refreshing fails.
        /// </summary>
        private async Task UpdateProjectTree(IEnumerable<IProjectItem> projectItems)
        {
            var projectItemList = projectItems.ToList();
            try
            {
                await _projectService.SaveAsync(_projectService.CurrentProject);
                await _projectUIService.RefreshAsync();
                await _projectUIService.RefreshItemsAsync(projectItemList);
            }
            catch (Exception ex)
            {
                UiPath.Shared.ExceptionMethods.Trace(ex, null);
            }
        }
    }

    /// <summary>
    /// Excel Data variation source
    /// </summary>
    public class ExcelDataVariationSource : IDataVariationSource
    {
        private readonly IFileSystem _fileSystem;
        private readonly IExcelService _excelService;

        /// <summary>
        /// FilePath and SheetName must be set before either export method is called; a null
        /// SheetName makes ReplaceInvalidChars throw when it splits.
        /// </summary>
        public string FilePath { get; set; }
        public string SheetName { get; set; }
        public DataVariationFileFormat FileFormat => DataVariationFileFormat.Excel;

        internal ExcelDataVariationSource(IFileSystem fileSystem, IExcelService excelService)
        {
            _fileSystem = fileSystem;
            _excelService = excelService;
        }

        /// <summary>
        /// Renames each column in place to a name passed through the class name and XML name
        /// conversions. A null table throws ArgumentNullException.
        /// </summary>
        private void ValidateDataTableHeaders(System.Data.DataTable dataTable)
        {
            if (dataTable == null)
            {
                throw new ArgumentNullException(nameof(dataTable));
            }
            for(int colIdx = 0; colIdx < dataTable.Columns.Count; colIdx++)
            {
                var originalName = dataTable.Columns[colIdx].ColumnName;
                var validName = originalName.ToValidClassName().ToValidXMLName();
                dataTable.Columns[colIdx].ColumnName = validName;
            }
        }

        public string GetPreferredExportFileName()
        {
            // For example, on Windows a FilePath ending in Inputs.xlsx with SheetName Q1:Q2 gives
            // Inputs_Q1_Q2, because the colon is an invalid file name character.
            return _fileSystem.Path.GetFileNameWithoutExtension(FilePath) + "_" + ReplaceInvalidChars(SheetName);
        }

        private string ReplaceInvalidChars(string filename)
        {
            // Each invalid character becomes one underscore, so runs of them give several
            // underscores; for example, a?*b becomes a__b.
            return string.Join("_", filename.Split(_fileSystem.Path.GetInvalidFileNameChars()));
        }

        public string GetExportedContent()
        {
            // Reads the sheet into a table and renames its headers. It then serializes the table
            // unindented with DataTableConverter, which writes an array holding one object per
            // row, keyed by column name.
            var dataTable = _excelService.GetDataFromExcelSheet(FilePath, SheetName);
            ValidateDataTableHeaders(dataTable);

            var content = Newtonsoft.Json.JsonConvert.SerializeObject(
                dataTable,
                Newtonsoft.Json.Formatting.None,
                new Newtonsoft.Json.JsonConverter[] { new Newtonsoft.Json.Converters.DataTableConverter() });

            return content;
        }
    }

    /// <summary>
    /// JSON Data variation source
    /// </summary>
    public class JsonDataVariationSource : IDataVariationSource
    {
        private readonly IFileSystem _fileSystem;

        public string FilePath { get; set; }
        public DataVariationFileFormat FileFormat => DataVariationFileFormat.Json;

        internal JsonDataVariationSource(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public string GetPreferredExportFileName()
        {
            // Only the extension is dropped; unlike the Excel source, the name is not cleaned of
            // invalid characters.
            return _fileSystem.Path.GetFileNameWithoutExtension(FilePath);
        }

        public string GetExportedContent()
        {
            // Returns the file's text unchanged, without parsing or validating it as JSON.
            return _fileSystem.File.ReadAllText(FilePath);
        }
    }
}
