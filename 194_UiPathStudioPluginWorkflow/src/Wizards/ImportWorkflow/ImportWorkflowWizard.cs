/*
 * Imports .xaml workflows from outside the current project into a chosen project folder. Each
 * selected file gets a name that does not clash in the target folder, is copied, and then has the
 * XAML migration proxy applied to the copy. The screenshots the imported workflows use are then
 * copied from the source project's .screenshots folder into the current project's .screenshots
 * folder. Dialog text, button label, icon and file filter come from the overridden base-class
 * members.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.Wizards.Import;
using UiPath.Project;
using static UiPath.Studio.Plugin.Workflow.LocalizationResources.strings;
using static UiPath.Studio.Plugin.Workflow.Shared.LocalizationResources.strings;

namespace UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow
{
    public class ImportWorkflowWizard : ImportFilesWizard, IImportWorkflowWizard
    {
        /// <summary>
        /// The options id is a new GUID each time the type loads; only .xaml files are offered in
        /// the open dialog.
        /// </summary>
        internal static readonly PersistenceOptions[] ImportWorkflowsOptions =
        {
            new PersistenceOptions(Guid.NewGuid().ToString())
            {
                FileDescription = WorkflowDocumentFactory_OpenOptions_FileDescription,
                Filters = new []{ ".xaml" }
            }
        };
        private readonly Func<IXamlMigrationServiceProxy> _xamlMigrationServiceFactory;

        protected override PersistenceOptions[] ImportOptions => ImportWorkflowsOptions;
        protected override string DialogTitle => ImportWorkflows_Dialog_Title;
        protected override string FailedToImportDescription => ImportWorkflows_FailedToImportWorkflows_Description;
        protected override string ButtonLabel => ImportWorkflows_ContextMenuLabel;
        protected override string _iconKey => "ImportWorkflow";

        public ImportWorkflowWizard(IFileSystem fileSystem, IProjectService projectService, IProjectUIService projectUiService,
            IDialogService dialogService, 
            IMessageBoxService messageBoxService,
            IResourceIconsService resourceIconsService,
            ICommandFactory commandFactory,
            IApplicationStateService applicationStateService, 
            Func<IXamlMigrationServiceProxy> xamlMigrationServiceFactory)
            : base(fileSystem, projectService, projectUiService, dialogService, commandFactory, messageBoxService, resourceIconsService, applicationStateService)
        {
            _xamlMigrationServiceFactory = xamlMigrationServiceFactory;
            // The command built here is given the base Execute and CanExecute and tagged with the
            // "ImportWorkflows" analytics name.
            _importCommand = commandFactory.CreateCommand<IProjectItem>(Execute, CanExecute).WithAnalytics("ImportWorkflows");
        }

        protected override void ImportFiles(string destinationPath, string[] fileNames)
        {
            // Only the first selected file is checked. If it already lies under the current
            // project directory, a warning is shown and no file is imported.
            if (_projectService.CurrentProject.Directory.IsPathBaseOf(fileNames.First()))
            {
                _messageBoxService.ShowWarning(ImportWorkflows_WillNotImportWorkflows);
                return;
            }
            // A single migration proxy from the factory serves every file in this import.
            var proxy = _xamlMigrationServiceFactory();

            foreach (var file in fileNames)
            {
                var targetXamlPath = _fileSystem.Path.Combine(destinationPath, _fileSystem.Path.GetFileName(file));
                targetXamlPath = GetUniqueImportedFilename(targetXamlPath);

                ImportFile(_fileSystem, file, targetXamlPath);
                // Migration runs on the copy in the project, after it has been written, not on the
                // source file.
                proxy.ApplyMigration(targetXamlPath);
            }

            // Screenshots are handled once for the whole selection, after all workflows are
            // copied.
            ImportScreenshotsFromFiles(fileNames);
        }

        /// <summary>
        /// Gives a free path in the target folder. If "Main.xaml" exists it tries "Main -
        /// &lt;suffix&gt;.xaml", then "Main - &lt;suffix&gt; (2).xaml", "(3)" and so on, where the
        /// suffix is the localized "imported" text. Generated names always end in ".xaml".
        /// </summary>
        private string GetUniqueImportedFilename(string file) 
        {
            var file_prefix = _fileSystem.Path.Combine(_fileSystem.Path.GetDirectoryName(file), _fileSystem.Path.GetFileNameWithoutExtension(file));
            var file_suffix = ".xaml";
            var importedSuffix = ImportWorkflows_FileName_Imported;
            if (_fileSystem.File.Exists(file))
            {
                file = $"{file_prefix} - {importedSuffix}{file_suffix}";
            }

            // The numbered forms start at 2, so the first unnumbered "imported" name counts as the
            // first copy.
            var counter = 2;
            while (_fileSystem.File.Exists(file))
            {
                file = $"{file_prefix} - {importedSuffix} ({counter}){file_suffix}";
                counter++;
            }

            return file;
        }

        private void ImportScreenshotsFromFiles(IEnumerable<string> fileNames)
        {
            // The image ids come from the source workflows, not the copies, and are collected
            // across all of them.
            var usedScreenshots = fileNames.SelectMany(file => WorkflowDataExtractor.ExtractUsedImageIds(_fileSystem, file));

            if (!usedScreenshots.Any())
            {
                return;
            }

            // The source project folder is found from the first file only, so screenshots are
            // looked up in that one project.
            var screenshotsFilesSourceDir = WorkflowDataExtractor.GetParentProjectDir(_fileSystem, fileNames.First());

            if (screenshotsFilesSourceDir == null)
            {
                return;
            }

            // If the source project has no .screenshots folder, no screenshot is copied.
            var screenshotsSourceDir = _fileSystem.Path.Combine(screenshotsFilesSourceDir, ".screenshots");

            if (!_fileSystem.Directory.Exists(screenshotsSourceDir))
            {
                return;
            }

            var screenshotsFilesTargetDir = _fileSystem.Path.Combine(_projectService.CurrentProject.Directory, ".screenshots");

            if (!_fileSystem.Directory.Exists(screenshotsFilesTargetDir))
            {
                _fileSystem.Directory.CreateDirectory(screenshotsFilesTargetDir);
            }

            foreach (var screenshotFile in usedScreenshots)
            {
                // Each image id becomes a .png file name and is used in both the source and target
                // folders.
                var screenshotFileName = _fileSystem.Path.ChangeExtension(screenshotFile, ".png");
                var screenshotFileSource = _fileSystem.Path.Combine(screenshotsSourceDir, screenshotFileName);
                var screenshotFileTarget = _fileSystem.Path.Combine(screenshotsFilesTargetDir, screenshotFileName);
                // A screenshot already in the target folder is never overwritten, and ids with no
                // matching source file are skipped.
                if (!_fileSystem.File.Exists(screenshotFileTarget) && _fileSystem.File.Exists(screenshotFileSource))
                {
                    ImportFile(_fileSystem, screenshotFileSource, screenshotFileTarget);
                }
            }
        }
    }
}
