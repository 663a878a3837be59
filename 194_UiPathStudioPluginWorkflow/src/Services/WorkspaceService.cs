/*
 * Reads and edits the workbook ("workspace") that a workflow declares through a variable. The
 * workflow is the designer looked up by id, or for the language and default-workspace calls, the
 * first designer in the repository. Each call turns a designer into an IDesignerOwner, takes its
 * activity builder and asks WorkspaceHelper for the workspace options. It does this with the
 * expression tokenizer and the workbook type info, and a null result means the workflow declares
 * no workspace. Opening checks the file on disk before handing the options to the workbook
 * service. Adding writes the workbook variable and a bindings variable into the workflow file.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Windows;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Project;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class WorkspaceService : MarshalByRefServiceBase, IWorkspaceService
    {
        /// <summary>
        /// A business project's default workspace: the notebook workbook that its template ships (a
        /// migrated project gets a copy of it in its folder), under the name the data manager shows.
        /// </summary>
        private const string DefaultWorkspaceName = "Notebook";
        private const string DefaultWorkspaceFile = "Project_Notebook.xlsx";

        private readonly IDesignerRepository _workflowRepository;
        private readonly IExpressionTokenizer _expressionTokenizer;
        private readonly IFileSystem _fileSystem;
        private readonly IWorkflowManagementService _workflowManagementService;
        private readonly IWorkbookApplicationService _workbookService;
        private readonly ISimpleMessageBoxService _simpleMessageBoxService;

        public WorkspaceService(
            IDesignerRepository workflowRepository, 
            IExpressionTokenizer expressionTokenizer, 
            IFileSystem fileSystem, 
            IWorkflowManagementService workflowManagementService, 
            IWorkbookApplicationService workbookService, 
            ISimpleMessageBoxService simpleMessageBoxService)
        {
            _workbookService = workbookService;
            _workflowRepository = workflowRepository;
            _expressionTokenizer = expressionTokenizer;
            _fileSystem = fileSystem;
            _workflowManagementService = workflowManagementService;
            _simpleMessageBoxService = simpleMessageBoxService;
        }

        /// <summary>
        /// Returns "en" when there is no designer, when the first designer is not an
        /// IDesignerOwner, or when it declares no workspace. Otherwise the language is derived from
        /// the workbook file path.
        /// </summary>
        public string GetWorkspaceLanguage()
        {
            var designerOwner = _workflowRepository.GetAllDesigners().FirstOrDefault() as IDesignerOwner;
            if (designerOwner == null)
                return "en";

            var options = WorkspaceHelper.GetWorkspaceOptions(designerOwner.GetActivityBuilder(), _expressionTokenizer, _workbookService.WorkbookTypeInfo);
            return options == null ? "en" : BusinessWorkbookOptionsHelper.GetWorkbookLanguage(options.FilePath);
        }

        /// <summary>
        /// A designer that is missing or not an IDesignerOwner, and a workflow without a workspace
        /// variable, each raise a RecoverableException before the file system is touched. These
        /// throws sit outside the try below, so they are not rewrapped.
        /// </summary>
        public void OpenWorkspaceFile(string workflowId)
        {
            if (!(_workflowRepository.GetDesigner(workflowId) is IDesignerOwner designerOwner))
                throw new RecoverableException(ExceptionMessages.WorkspaceConfiguration_InvalidDesigner);

            var options = WorkspaceHelper.GetWorkspaceOptions(designerOwner.GetActivityBuilder(), _expressionTokenizer, _workbookService.WorkbookTypeInfo);
            if (options == null)
                throw new RecoverableException(ExceptionMessages.WorkspaceConfiguration_MissingWorkspaceVariable);

            try
            {
                // A missing file only shows an error message box and returns normally; the caller
                // gets no exception for it.
                if (_fileSystem.File.Exists(options.FilePath))
                {
                    _workbookService.OpenWorkbook(options);
                }
                else
                {
                    _simpleMessageBoxService.Show(
                        string.Format(LocalizationResources.strings.OpenWorkbook_CantFindFile, options.FilePath),
                        icon: MessageBoxImage.Error);
                }
            }
            catch (Exception e)
            {
                // Any failure from the existence check, the workbook service or the message box is
                // rethrown as a RecoverableException. It carries the path and the original
                // message, with the original exception as the inner exception.
                throw new RecoverableException(
                    string.Format(ExceptionMessages.OpenWorkbook_ErrorOpeningFile, options?.FilePath, e.Message), innerException: e);
            }
        }

        /// <summary>
        /// The workflow the project opened on (the first designer) gets the project's notebook as its
        /// workspace unless it declares one already. True when the workspace was added, so that the
        /// caller reloads the project to show it.
        /// </summary>
        public System.Threading.Tasks.Task<bool> AddDefaultWorkspaceAsync()
        {
            // Only the first designer counts. With none, designer is null, the pattern test below
            // fails and the result is false.
            var designer = _workflowRepository.GetAllDesigners().FirstOrDefault();
            // The workspace is added only when all three hold: the designer is an IDesignerOwner,
            // it has a file path to write the variables into, and it declares no workspace yet. In
            // every other case nothing changes.
            if (!(designer is IDesignerOwner designerOwner) || string.IsNullOrEmpty(designer.FilePath) ||
                WorkspaceHelper.GetWorkspaceOptions(designerOwner.GetActivityBuilder(), _expressionTokenizer, _workbookService.WorkbookTypeInfo) != null)
            {
                return System.Threading.Tasks.Task.FromResult(false);
            }

            // Starts from the default workbook options, then replaces the variable name and the
            // workbook file, which is a file name with no folder.
            var options = BusinessWorkbookOptionsHelper.GetDefaultOptions();
            options.NameForLater = DefaultWorkspaceName;
            options.FilePath = DefaultWorkspaceFile;
            // The variables are written synchronously, so the returned task is already completed.
            AddWorkspaceVariablesToWorkflowFile(designer.FilePath, options);
            return System.Threading.Tasks.Task.FromResult(true);
        }

        /// <summary>
        /// Writes two variables into the workflow file by path, in this order. First comes the
        /// workbook variable named NameForLater, typed by the workbook type and initialized with
        /// the constructor expression built from the options. Then comes the bindings variable with
        /// its fixed name, type and default value.
        /// </summary>
        public void AddWorkspaceVariablesToWorkflowFile(string workflowFilePath, Components.BusinessWorkflow.Models.BusinessWorkbookOptions options)
        {
            _workflowManagementService.AddVariableByFileName(workflowFilePath,
                                                             options.NameForLater,
                                                             _workbookService.WorkbookTypeInfo.TypeName,
                                                             WorkspaceHelper.GetConstructorExpression(options, _expressionTokenizer, _workbookService.WorkbookTypeInfo));
            _workflowManagementService.AddVariableByFileName(workflowFilePath,
                                                             BusinessProjectConstants.BindingsVariable.Name,
                                                             BusinessProjectConstants.BindingsVariable.TypeAsText,
                                                             BusinessProjectConstants.BindingsVariable.DefaultValueExpression);
        }

        /// <summary>
        /// Null when the id resolves to no IDesignerOwner or when the workflow declares no
        /// workspace.
        /// </summary>
        public Components.BusinessWorkflow.Models.BusinessWorkbookOptions GetWorkspaceOptions(string workflowId)
        {
            var designerOwner = _workflowRepository.GetDesigner(workflowId) as IDesignerOwner;
            return designerOwner == null ? null :
                WorkspaceHelper.GetWorkspaceOptions(designerOwner.GetActivityBuilder(), _expressionTokenizer, _workbookService.WorkbookTypeInfo);
        }

        /// <summary>
        /// An unknown id, or a designer that is not an IDesignerOwner, is ignored without any
        /// error.
        /// </summary>
        public void UpdateWorkspaceOptions(string workflowId, Components.BusinessWorkflow.Models.BusinessWorkbookOptions options)
        {
            var designerOwner = _workflowRepository.GetDesigner(workflowId) as IDesignerOwner;
            if (designerOwner != null)
                WorkspaceHelper.UpdateWorkspaceOptions(designerOwner, options, _expressionTokenizer, _workbookService.WorkbookTypeInfo);
        }

        public IEnumerable<string> GetRootVariables(string workflowId)
        {
            var designerOwner = _workflowRepository.GetDesigner(workflowId) as IDesignerOwner;
            if (designerOwner == null)
                return Enumerable.Empty<string>();

            // If the builder, its implementation or its variable collection is missing, the
            // null-conditional chain yields null, which the next line turns into an empty
            // sequence. ToArray takes a snapshot of the names.
            IEnumerable<string> variableNames = designerOwner.GetActivityBuilder()?.Implementation?.GetVariableCollection()?
                .Select(v => v.Name).ToArray();
            return variableNames ?? Enumerable.Empty<string>();
        }
    }
}
