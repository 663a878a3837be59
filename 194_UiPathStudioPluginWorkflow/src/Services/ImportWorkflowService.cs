/*
 * Supplies the localized dialog title, warning and failure texts for importing workflows. The
 * import flow itself, and every service passed to the constructor, belong to ImportServiceBase.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Service;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class ImportWorkflowService : ImportServiceBase
    {
        /// <summary>
        /// These getter-only auto-properties are initialized once per instance from the localized
        /// strings, so a later culture change is not picked up by an existing instance.
        /// </summary>
        protected override string OpenDialogTitle { get; } = strings.ImportWorkflows_Dialog_Title;
        protected override string InvalidImportWarning { get; } = strings.ImportWorkflows_WillNotImportWorkflows;
        protected override string ImportFailureTitle { get; } = strings.ImportWorkflows_FailedToImportWorkflows_Title;
        protected override string ImportFailureDescription { get; } = strings.ImportWorkflows_FailedToImportWorkflows_Description;

        public ImportWorkflowService(IProjectService projectService, IProjectUIService projectUiService, IExtendedFileSystem extendedFileSystem, IMessageBoxService messageBoxService, IDialogService dialogService, IXamlMigrationServiceProxy migrationServiceProxy)
            : base(projectService, projectUiService, extendedFileSystem, messageBoxService, dialogService, migrationServiceProxy)
        {
        }
    }
}
