/*
 * Creates a new library project from the current workflow project. The user is prompted with the
 * "ExtractLibrary" template, which is preset to the source's expression language and target
 * framework. The project is created, the source files are copied across with some left out, and
 * then the file metadata, web service references and entity stores are cloned before the project
 * is saved. If any step fails, the new project folder is deleted, an error is shown and (false,
 * null) is returned. On success the project is added to the recent projects list.
 */
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shell.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.Models;
using UiPath.Studio.Shared;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.App.FileSystem;
using UiPath.Project.ProjectData;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.Contracts.Desktop.StartPage;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;

#nullable enable

namespace UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary
{
    internal class ExtractAsLibraryCreateProjectService : IExtractAsLibraryCreateProjectService
    {
        private const string SaNs = "http://schemas.microsoft.com/netfx/2009/xaml/activities";
        private const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string NamespacesForImplementation = "TextExpression.NamespacesForImplementation";
        private const string StringType = "String";
        private const string GlobalVariablesNamespace = "GlobalVariablesNamespace";
        private const string GlobalConstantsNamespace = "GlobalConstantsNamespace";

        private readonly IProjectService _projectService;
        private readonly ITemplateService _templateService;
        private readonly IDialogService _dialogService;
        private readonly IRecentProjectsService _recentProjectsService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IFileSystem _fileSystem;

        public ExtractAsLibraryCreateProjectService(
            IProjectService projectService,
            ITemplateService templateService,
            IDialogService dialogService,
            IRecentProjectsService recentProjectsService,
            IMessageBoxService messageBoxService,
            IFileSystem fileSystem)
        {
            _projectService = projectService;
            _templateService = templateService;
            _dialogService = dialogService;
            _recentProjectsService = recentProjectsService;
            _messageBoxService = messageBoxService;
            _fileSystem = fileSystem;
        }

        public async Task<(bool, IProject?)> CreateLibraryProject(ExtractAsLibraryOptions options)
        {
            // The null-forgiving use below assumes the current project implements
            // IWorkflowProjectModel.
            var sourceProject = _projectService.CurrentProject as IWorkflowProjectModel;
            var projectTemplate = (ProjectTemplate)_templateService.GetTemplate<IProjectTemplate>("ExtractLibrary");

            // Hiding framework selection keeps the library on the source's framework and language,
            // which were just copied onto the template.
            projectTemplate.ShowTargetFrameworkSelection = false;
            projectTemplate.ExpressionLanguage = sourceProject!.ExpressionLanguage;
            projectTemplate.TargetFramework = sourceProject.TargetFramework;
            _dialogService.ShowPrompt(projectTemplate);
            // A cancelled prompt returns before anything is created on disk.
            if (!projectTemplate.Result)
                return (false, null);

            // These are set after the prompt, so the new project starts with the source's
            // referenced packages.
            projectTemplate.PredefinedDependencies = _projectService.CurrentProject.ReferencedPackages;
            projectTemplate.IsUserDefined = true;

            IProject? project = null;
            try
            {
                project = await _projectService.CreateNewAsync(projectTemplate);
                var libraryWorkflowProject = project as IWorkflowProjectModel;

                // Files are copied before metadata is cloned, and saving comes last; the
                // IncludeTestCases option is inverted into an exclude flag for both steps.
                await CopyProjectFilesToTheLibrary(sourceProject, project.Directory, !options.IncludeTestCases);
                await CopyProjectInfoToTheLibrary(sourceProject, libraryWorkflowProject!, !options.IncludeTestCases);

                await _projectService.SaveAsync(libraryWorkflowProject);
            }
            catch (Exception e)
            {
                e.Trace(nameof(CreateLibraryProject));
                // project is still null if CreateNewAsync itself threw, and in that case there is
                // no folder to remove.
                if (project is not null)
                {
                    TryDeleteFolderOnError(project.Directory);
                }

                _messageBoxService.ShowError(strings.ExtractAsLibrary_CreateLibraryFailed, ex: e);
                return (false, null);
            }

            // Reached only when creation, copying and saving all succeeded.
            _recentProjectsService.AddProject(project);
            return (true, project);
        }

        private void RemoveGlobalVariablesNamespaces(IWorkflowProjectModel sourceProject, string libraryProjectPath)
        {
            // Takes the first child of the TextExpression.NamespacesForImplementation element
            // directly under the root, which is the container for the imported namespace strings.
            static XElement? FindNamespacesForImplementationElement(XDocument projectXaml)
            {
                var root = projectXaml.Root;

                var rootChild = root?.Elements(XName.Get(NamespacesForImplementation, SaNs)).Elements();
                var actualNamespace = rootChild?.FirstOrDefault();

                return actualNamespace;
            }

            // Projects on the Legacy target framework are left untouched.
            if (sourceProject.TargetFramework == TargetFramework.Legacy) return;

            // Every non-hidden .xaml file in any subfolder of the new library is processed.
            var files =
                _fileSystem.Directory.EnumerateFilesSafe(libraryProjectPath, "*.xaml", SearchOption.AllDirectories)
                    .Select(p => _fileSystem.FileInfo.FromFileName(p))
                    .Where(f => !f.Attributes.HasFlag(FileAttributes.Hidden));

            foreach (var file in files)
            {
                try
                {
                    var content = _fileSystem.File.ReadAllText(file.FullName);
                    var projectXaml = XDocument.Parse(content);

                    var namespaces = FindNamespacesForImplementationElement(projectXaml);
                    if (namespaces != null)
                    {
                        // Removes only String entries whose text is exactly
                        // GlobalVariablesNamespace or GlobalConstantsNamespace; other imports
                        // stay.
                        namespaces.Elements(XName.Get(StringType, XamlNs))
                            .Where(el => el.Value is GlobalVariablesNamespace or GlobalConstantsNamespace)
                            .Remove();
                    }

                    // The file is rewritten even when nothing was removed, so every processed file
                    // comes out re-serialized by XDocument.
                    content = projectXaml.ToString();
                    _fileSystem.File.WriteAllText(file.FullName, content);
                }
                catch (Exception e)
                {
                    // A file that fails to read, parse or write is traced and skipped, and the
                    // remaining files are still processed.
                    e.Trace();
                }
            }
        }

        private static async Task CopyProjectInfoToTheLibrary(IWorkflowProjectModel sourceProject, IWorkflowProjectModel destinationProject, bool excludeTestCases)
        {
            // A null metadata collection is treated as empty.
            foreach (var itemMetadata in sourceProject.GetAllFileInfo<ProjectFileInfo>() ?? Enumerable.Empty<ProjectFileInfo>())
            {
                if (itemMetadata is TestCaseFileInfo sourceTestCaseMetadata)
                {
                    if (!excludeTestCases)
                    {
                        // The editing status is set from the source after cloning, so the copy
                        // carries the same value.
                        var testCaseMetadata = (itemMetadata.Clone() as TestCaseFileInfo)!;
                        testCaseMetadata.EditingStatus = sourceTestCaseMetadata.EditingStatus;
                        destinationProject.AddFileInfo(testCaseMetadata);
                    }
                    // Test case metadata never reaches the generic copy below, whether or not it
                    // was included.
                    continue;
                }

                destinationProject.AddFileInfo((itemMetadata.Clone() as ProjectFileInfo)!);
            }

            foreach (var service in sourceProject.ReferencedWebServices)
            {
                destinationProject.AddWebService(((ICloneable)service).Clone() as IWebServiceReference);
            }

            foreach (var entities in sourceProject.EntitiesStores)
            {
                destinationProject.AddEntitiesStore((entities.Clone() as ProjectEntitiesStoreData)!);
            }
        }

        private async Task CopyProjectFilesToTheLibrary(IWorkflowProjectModel source, string destinationDir, bool excludeTestCases)
        {
            var sourceDir = source.Directory;
            // Materialized once before the background work, so the lazy iterator is not re-run for
            // every file the filter checks.
            var filesToBeExcluded = FilesToBeExcluded(source, excludeTestCases).ToList();

            // All disk work runs on a thread-pool thread.
            await Task.Run(() =>
            {
                // Both filters return true for entries to leave out: hidden or .local folders, and
                // hidden or excluded files.
                _fileSystem.DirectoryCopy(
                    sourceDir,
                    destinationDir,
                    DirectoryFilter,
                    directoryInfo => FileFilter(directoryInfo, source.Directory, filesToBeExcluded),
                    false);

                // Read-only is cleared before the XAML rewrite, because writing a file that is
                // still read-only would fail.
                _fileSystem.DirectoryInfo.FromDirectoryName(destinationDir).ClearFlagRecursively(FileAttributes.ReadOnly);
                RemoveGlobalVariablesNamespaces(source, destinationDir);

                // Runs last, removing folders left empty after files were excluded.
                _fileSystem.DeleteEmptyDirectories(_fileSystem.Directory.EnumerateDirectories(destinationDir));
            });
        }

        private static bool DirectoryFilter(DirectoryInfoBase directoryInfo)
        {
            // The .local match ignores case, so ".LOCAL" is skipped too.
            return IsHiddenFileOrFolder(directoryInfo) ||
                   directoryInfo.Name.Equals(".local", StringComparison.InvariantCultureIgnoreCase);
        }

        private static bool FileFilter(FileInfoBase fileInfo, string sourceDirectory, IEnumerable<string> filesToBeExcluded)
        {
            // Compares each file's path relative to the source root, e.g.
            // "<source>\.project\globalVariables.json" becomes ".project\globalVariables.json",
            // which matches the second entry below.
            return IsHiddenFileOrFolder(fileInfo) || filesToBeExcluded.Any(
                   fileRelativePath => fileRelativePath.IsPathEqual(fileInfo.FullName.MakeRelative(sourceDirectory)));
        }

        private static IEnumerable<string> FilesToBeExcluded(IWorkflowProjectModel source, bool excludeTestCases)
        {
            // These two are always excluded because the new project already has its own.
            yield return "project.json";
            yield return Path.Combine(".project", "globalVariables.json");

            if (excludeTestCases && source.GetAllFileInfo<ProjectFileInfo>()?.Any() is true)
            {
                foreach (var fileInfo in source.GetAllFileInfo<ProjectFileInfo>())
                {
                    if (fileInfo is TestCaseFileInfo)
                    {
                        yield return fileInfo.FileName;
                    }
                }

                // Data variation files are grouped by path and excluded only when every item that
                // uses them is a test case; a data file shared by a test case and a normal
                // workflow is kept.
                var fileInfos = source.GetAllFileInfo<ProjectFileInfo>().OfType<IHasDataVariation>()
                    .Where(v => !v.DataVariationFilePath.IsNullOrEmpty())
                    .GroupBy(v => v.DataVariationFilePath!);

                foreach (var fileInfo in fileInfos)
                {
                    if (fileInfo.All(v => v is TestCaseFileInfo))
                    {
                        yield return fileInfo.Key;
                    }
                }
            }
        }

        internal static bool IsHiddenFileOrFolder(FileSystemInfoBase fileSystemInfo)
        {
            return fileSystemInfo.Attributes.HasFlag(FileAttributes.Hidden);
        }

        /// <summary>
        /// Cleanup is best-effort; a failed delete is only traced and does not stop the original
        /// error from being shown.
        /// </summary>
        private void TryDeleteFolderOnError(string directory)
        {
            try
            {
                _fileSystem.Directory.Delete(directory, true);
            }
            catch (Exception e)
            {
                e.Trace("Extract as library: delete destination on error");
            }
        }
    }
}
