/*
 * Rewrites references to renamed workflow files inside a project's XAML files. RemapFileReferences
 * turns each renamed file item into an old-to-new relative path pair, normalized to the project's
 * path separator, and passes that map on. Each non-hidden .xaml file under the project directory
 * is then handled in one of two ways. An open, editable document is remapped through the designer
 * proxy. Closed or read-only files are matched by regex, parsed as XML and rewritten on disk, and
 * an open read-only one is then made editable and reloaded. A failure in one file is traced and
 * the remaining files are still processed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Shared;
using System.Xml.Linq;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Analytics.Helpers;
using static UiPath.Studio.App.Desktop.Utilities.FileSystemExtensions;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    public class ProjectItemRefactoringsService : IProjectItemRefactoringsService
    {
        private const string _workflowFileNameAttribute = "WorkflowFileName";
        /// <summary>
        /// Matches a run of one or more backslashes or one or more forward slashes, so doubled or
        /// mixed separators count as one; e.g. "A//B\\C.xaml" splits into A, B and C.xaml.
        /// </summary>
        private const string _regexSearchPattern = "((\\\\+)|(/+))";
        private readonly IDocumentService _documentService;
        private readonly IProjectService _projectService;
        private readonly IExtendedFileSystem _fileSystem;
        private readonly IProjectItemRefactoringServiceProxy _projectItemServiceProxy;
        private readonly IOutputLoggerService _outputLoggerService;
        /// <summary>
        /// Local element names of the activities whose WorkflowFileName attribute gets remapped;
        /// matching compares only the local name and ignores the XML namespace.
        /// </summary>
        private readonly List<string> _invokeWorkflowActivities = new List<string>
        {
            "InvokeWorkflowFile",
            "InvokeWorkflowInteractive"
        };
        /// <summary>
        /// Separator written into normalized paths: a single backslash, or two backslashes when the
        /// current project uses C# expressions, the form a backslash takes inside a C# string
        /// literal. In a regex replacement a backslash is literal, so the C# form really inserts
        /// two characters.
        /// </summary>
        private string PathDelimiter => (_projectService.CurrentProject as IWorkflowProjectModel)?.ExpressionLanguage != ExpressionLanguage.CSharp ? @"\" : @"\\";

        public ProjectItemRefactoringsService(
            IDocumentService documentService,
            IProjectService projectService,
            IExtendedFileSystem fileSystem,
            IProjectItemRefactoringServiceProxy projectItemServiceProxy,
            IOutputLoggerService outputLoggerService)
        {
            _documentService = documentService;
            _projectService = projectService;
            _fileSystem = fileSystem;
            _projectItemServiceProxy = projectItemServiceProxy;
            _outputLoggerService = outputLoggerService;
        }

        /// <summary>
        /// Each key of renamedItems is the new full path and each value's Location is the old one.
        /// Only File items are kept, made project-relative with separators normalized; e.g.
        /// Flows/A.xaml and Flows\\B.xaml become Flows\A.xaml and Flows\B.xaml in a non-C# project.
        /// Two items with the same old relative path make Dictionary.Add throw.
        /// </summary>
        public async Task RemapFileReferences(IDictionary<string, IProjectItem> renamedItems)
        {
            var filteredRenamedItems = new Dictionary<string, string>();
            foreach (var renamedItem in renamedItems)
            {
                var renamedProjectItem = renamedItem.Value;

                if (renamedProjectItem.ProjectItemType == Studio.Contracts.ProjectItems.ProjectItemType.File)
                {
                    var oldRelativePath = Regex.Replace(renamedProjectItem.Location.MakeRelative(_projectService.CurrentProject.Directory), _regexSearchPattern, PathDelimiter);
                    var newRelativePath = Regex.Replace(renamedItem.Key.MakeRelative(_projectService.CurrentProject.Directory), _regexSearchPattern, PathDelimiter);
                    filteredRenamedItems.Add(oldRelativePath, newRelativePath);
                }
            }

            await RemapFileReferenceInProject(filteredRenamedItems);
        }

        /// <summary>
        /// The search pattern is built once for all changed paths, so each file's text needs only
        /// one regex test.
        /// </summary>
        private async Task RemapFileReferenceInProject(Dictionary<string, string> changedRelativePaths)
        {
            // Retrieve the list of XAML files from the project directory
            // Hidden files are skipped
            var xamlFilesInProject = _fileSystem
                .Directory
                .EnumerateFilesSafe(_projectService.CurrentProject.Directory, "*.xaml", SearchOption.AllDirectories)
                .Select(p => _fileSystem.FileInfo.FromFileName(p))
                .Where(f => !f.Attributes.HasFlag(FileAttributes.Hidden));

            // Create a search pattern for each file path and join them as alternatives,
            // because a file could have invoke workflow activities to more than 1 file reference.
            var searchPattern = string.Join("|", changedRelativePaths
                                .Select(c => CreateSearchPatternFromPath(c.Key)));

            foreach (var file in xamlFilesInProject)
            {
                try
                {
                    // Opened editable workflows are remapped in the designer
                    var doc = _documentService.Documents.FirstOrDefault(d => d.FilePath.IsPathEqual(file.FullName));
                    // Open, editable documents are remapped through the proxy by WorkflowId.
                    // Everything else goes to the file rewrite, where doc?.IsReadOnly is null for
                    // a closed file and true for an open read-only one, so only the latter is
                    // reloaded afterwards.
                    if (doc != null && !doc.IsReadOnly)
                    {
                        var workflowDoc = doc as IWorkflowDocument;
                        _projectItemServiceProxy.RemapFileReferencesInDesigner(workflowDoc.WorkflowId, changedRelativePaths);
                    }
                    else
                        await RemapReferencesInXamlFiles(changedRelativePaths, searchPattern, file, doc?.IsReadOnly);
                }
                catch (Exception ex)
                {
                    // Errors are traced per file so one unreadable or malformed file does not stop
                    // the loop.
                    ex.Trace();
                }
            }
        }

        /// <summary>
        /// Create a search pattern based on changed file path
        /// ex: Folder\OldFileName.xaml = WorkflowFileName="Folder((\\+)|(/+))OldFileName\.xaml"
        /// </summary>
        private string CreateSearchPatternFromPath(string relativeFilePath)
        {
            // Separators are first unified to "/", which Regex.Escape leaves as is, so after
            // escaping (the dot becomes \.) each "/" can be swapped for the separator pattern and
            // any separator form in the file still matches.
            var normalizedPath = Regex.Escape(
                                    Regex.Replace(relativeFilePath, _regexSearchPattern, "/")).Replace("/", _regexSearchPattern);
            return _workflowFileNameAttribute + "=" + "\"" + normalizedPath + "\"";
        }

        /// <summary>
        /// Process the xaml file if there is a regex match. If it is a read only document, it is reloaded after remapping.
        /// </summary>
        private async Task RemapReferencesInXamlFiles(Dictionary<string, string> changedRelativePaths, string searchPattern, FileInfoBase file, bool? reloadDesigner = false)
        {
            // Read the file into string without deserializing into XAML object.
            // Remapping operation will be done on the XDocument of the workflow.
            var fileContent = _fileSystem.File.ReadAllText(file.FullName);
            // Quick case-insensitive text test before the XML parse; files with no matching
            // WorkflowFileName attribute are never parsed or written.
            if (Regex.IsMatch(fileContent, searchPattern, RegexOptions.IgnoreCase))
            {
                // Continues only when BeginEditAsync returns true for the file; otherwise the file
                // is skipped.
                if (await _fileSystem.BeginEditAsync(file.FullName, _outputLoggerService))
                {
                    var xDocument = XDocument.Parse(fileContent);
                    var remapStatus = RemapFileReferencesInDocument(xDocument, changedRelativePaths);

                    // The regex hit may not lead to a change, e.g. when the attribute sits on an
                    // element that is not an invoke activity; the file is then left as it was.
                    if (remapStatus is false)
                        return;

                    // FileMode.Create truncates the existing file before the reserialized
                    // XDocument is saved into it.
                    using (Stream stream = _fileSystem.FileStream.New(file.FullName, FileMode.Create, FileAccess.Write))
                    {
                        xDocument.Save(stream);
                    }

                    // Only true for a file open as read-only: its read-only state is cleared when
                    // the document allows it, then its editor reloads the rewritten file.
                    if (reloadDesigner is true)
                    {
                        TryRemoveReadonlyState(file.FullName);
                        ReloadDesigner(file.FullName);
                    }
                }
            }
        }

        private void ReloadDesigner(string filePath)
        {
            var editor = _documentService.GetEditor(_documentService.Documents.FirstOrDefault(d => d.FilePath.IsPathEqual(filePath)));
            // When no editor is returned for the document, nothing is reloaded.
            if (editor == null)
                return;

            editor.Reload();
        }

        private void TryRemoveReadonlyState(string filePath)
        {
            var doc = _documentService.Documents.FirstOrDefault(d => d.FilePath.IsPathEqual(filePath));
            // The read-only state is left alone when the document is no longer open or reports
            // that its state cannot change.
            if (doc == null || !doc.CanChangeReadOnlyState)
                return;

            doc.IsReadOnly = false;
        }

        /// <summary>
        /// InvokeWorkflow activities in the xaml file is parsed and remapping is done based on the new path.
        /// </summary>
        private bool RemapFileReferencesInDocument(XDocument document, Dictionary<string, string> changedRelativePaths)
        {
            var allInvokeWorkflowActivities = document.Descendants().Where(e => _invokeWorkflowActivities.Any(i => i == e.Name.LocalName));
            var isXamlChanged = false;

            foreach (var activity in allInvokeWorkflowActivities)
            {
                var workflowFileNameProp = activity.Attribute(_workflowFileNameAttribute);
                if (workflowFileNameProp != null)
                {
                    // Attribute values are normalized the same way as the map keys, so separator
                    // variations, and through the ignore-case comparison letter case, do not
                    // prevent a match.
                    var normalizedWorkflowFileNameValue = Regex.Replace(workflowFileNameProp.Value, _regexSearchPattern, PathDelimiter);

                    foreach (var changedRelativePath in changedRelativePaths)
                    {
                        if (normalizedWorkflowFileNameValue.Equals(changedRelativePath.Key, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The new value is written already normalized with the project's
                            // separator.
                            workflowFileNameProp.Value = changedRelativePath.Value;
                            isXamlChanged = true;
                        }
                    }
                }
            }

            // True when at least one attribute was rewritten; the caller saves the file only in
            // that case.
            return isXamlChanged;
        }
    }
}
