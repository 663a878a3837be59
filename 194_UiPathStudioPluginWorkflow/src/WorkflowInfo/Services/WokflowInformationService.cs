/*
 * Loads and saves the metadata of a workflow file: its display data, arguments and icon.
 * Initialize must run first, because it stores the serializer and designer that every later call
 * uses. It merges three sources in order: a sidecar "<workflow file>.json" read only for
 * non-Windows library projects, the arguments declared in the workflow itself, and, behind a
 * profile flag, connection and external arguments built from package bindings. SetNewIcon records
 * an icon choice that SaveWorkflowInfo later copies next to the workflow, alongside the JSON
 * sidecar.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts.Profile;
using System.Activities.Presentation.Model;
using UiPath.Project.ProjectData;
using UiPath.StudioCommon.ActivitiesMetadata;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.PackageBindings;
using UiPath.Studio.Plugin.Workflow.Contracts.PackageBindings.Models;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Serializer;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Variables;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.WorkflowInfo.Services
{
    using WorkflowInformation = UiPath.StudioCommon.ActivitiesMetadata.WorkflowInformation;

    internal sealed class WokflowInformationService : IDesignerWokflowInformationService, IWokflowInformationService
    {
        private string _newIconFilePath;
        private string _fileExtension;
        private IWorkflowInfoSerializer _serializer;
        private IWorkflowDesigner _designer;

        private readonly IWorkflowInfoSerializerFactory _workflowInfoSerializerFactory;
        private readonly IProjectWrapper _projectWrapper;
        private readonly ISimpleDocumentService _documentService;
        private readonly IPackageBindingsGeneratorServiceProjectEndpoint _packageBindingsGeneratorService;
        private readonly IFileSystem _fileSystem;
        private readonly IProfile _profile;

        public WokflowInformationService(
            IWorkflowInfoSerializerFactory workflowInfoSerializerFactory,
            IProjectWrapper projectWrapper,
            ISimpleDocumentService documentService,
            IPackageBindingsGeneratorServiceProjectEndpoint packageBindingsGeneratorService,
            IFileSystem fileSystem,
            IProfile profile)
        {
            _workflowInfoSerializerFactory = workflowInfoSerializerFactory;
            _projectWrapper = projectWrapper;
            _documentService = documentService;
            _packageBindingsGeneratorService = packageBindingsGeneratorService;
            _fileSystem = fileSystem;
            _profile = profile;
        }

        public bool SupportsViewModels => _projectWrapper.GetTargetFramework() != TargetFramework.Windows;

        public string WorkflowName { get; private set; }

        public bool HasJsonMetadata
        {
            get
            {
                return _projectWrapper.GetTargetFramework() != TargetFramework.Windows
                       && _projectWrapper.GetOutputType() == OutputType.Library;
            }
        }

        /// <summary>
        /// Defaults to ".svg" until SetNewIcon records another extension. Initialize does not reset
        /// this value, so a chosen extension stays in effect for later workflows.
        /// </summary>
        private string FileExtension => string.IsNullOrEmpty(_fileExtension) 
            ? ".svg" 
            : _fileExtension;

        public async Task<WorkflowInformation> Initialize(IWorkflowDesigner designer)
        {
            var serializer = _workflowInfoSerializerFactory.Create(designer);
            return await Initialize(serializer);
        }

        public async Task<WorkflowInformation> Initialize(IWorkflowInfoSerializer serializer)
        {
            this._serializer = serializer;
            this._designer = serializer.Designer;
            // Clears any icon picked for a previously initialized workflow; the extension in
            // _fileExtension is kept.
            _newIconFilePath = null;
            // For example, "Main.xaml" gives the name "Main" and the sidecar path
            // "Main.xaml.json".
            WorkflowName = _fileSystem.Path.GetFileNameWithoutExtension(_serializer.FilePath);
            var jsonPath = _serializer.FilePath + ".json";
            var workflowInfoFromJson = ReadJsonMetadata(jsonPath);
            var workflowInfoFromFile = serializer.GetWorkflowInformation();
            // Without a sidecar, the workflow's own information is used and its display name is
            // taken from the file name. With a sidecar, the sidecar's edited values win and only
            // its arguments are reconciled with the workflow.
            if (workflowInfoFromJson == null)
            {
                workflowInfoFromJson = workflowInfoFromFile;
                workflowInfoFromJson.DisplayName = WorkflowName;
            }
            else
            {
                workflowInfoFromJson.Arguments = RefreshArgumentsInformation(workflowInfoFromFile.Arguments, workflowInfoFromJson.Arguments);
            }
            if (_profile.GetFlag("EnableLibraryExportedConnections"))
            {
                var bindings = await _packageBindingsGeneratorService.GeneratePackageBindingsForDocumentAsync(_serializer.FilePath);
                workflowInfoFromJson.Arguments = RefreshConnectionsInformation(workflowInfoFromJson.Arguments, bindings);
            }
            return workflowInfoFromJson;
        }

        /// <summary>
        /// Reconciles the non-Normal (connection and external) arguments with the current bindings
        /// and leaves Normal arguments untouched. Kept entries retain their sidecar values except
        /// Type; bindings not yet known are appended at the end. ToDictionary throws if two
        /// bindings, or two remaining arguments, share a name.
        /// </summary>
        private static List<ArgumentInformation> RefreshConnectionsInformation(List<ArgumentInformation> jsonArguments, IEnumerable<PackageBindingsJsonModel> workflowBindings)
        {
            if (jsonArguments == null)
            {
                jsonArguments = new List<ArgumentInformation>();
            }

            // With no bindings, every connection and external argument is dropped.
            if (workflowBindings == null || !workflowBindings.Any())
            {
                jsonArguments.RemoveAll(a => a.ArgumentType != ArgumentType.Normal);
                return jsonArguments;
            }

            var connectionArguments = GetArgumentsFromBindings(workflowBindings);

            var currentBindingsDictionary = connectionArguments.ToDictionary(
                    a => a.Name,
                    a => a);

            jsonArguments.RemoveAll(a => a.ArgumentType != ArgumentType.Normal && !currentBindingsDictionary.ContainsKey(a.Name));

            var jsonArgumentsDictionary = jsonArguments.ToDictionary(
                a => a.Name,
                a => a);

            foreach (var jsonArgument in jsonArguments)
            {
                if (jsonArgument.ArgumentType != ArgumentType.Normal)
                {
                    var updatedInfo = currentBindingsDictionary[jsonArgument.Name];
                    jsonArgument.Type = updatedInfo.Type;
                }
            }

            var intersection = connectionArguments.Where(a =>
                    !jsonArgumentsDictionary.ContainsKey(a.Name));

            return jsonArguments.Union(intersection).ToList();
        }
        
        private static IEnumerable<ArgumentInformation> GetArgumentsFromBindings(
            IEnumerable<PackageBindingsJsonModel> workflowBindings)
        {
            // The counter is shared across bindings in order. Each Connection resets it, and each
            // other binding takes the next suffix. For example, bindings Connection, R, R on
            // activity A give the names "A.Connection", "A.R0" and "A.R1". The counter does not
            // reset when the activity changes.
            int propertyCount = -1;
            var connectionArguments = workflowBindings.Select(c =>
            {
                var isConnection = c.Resource.Equals("Connection", StringComparison.InvariantCultureIgnoreCase);
                propertyCount = isConnection ? -1 : propertyCount + 1;
                // For non-connection bindings, the "DisplayLabel" metadata is the key into Value
                // whose DisplayName is shown.
                var property = isConnection ? string.Empty : c.Metadata["DisplayLabel"];
                var displayName = isConnection ? c.Metadata["Connector"] : c.Value[property].DisplayName;
                var result = new ArgumentInformation()
                {
                    Name = $"{c.ActivityId}.{c.Resource}{(isConnection ? string.Empty : propertyCount.ToString())}",
                    DisplayName = displayName,
                    Tooltip = c.ActivityDisplayName,
                    ArgumentType = isConnection ? ArgumentType.Connection : ArgumentType.External,
                    IsPrincipal = true,
                    IsRequired = true,
                    Widget = isConnection ? "Connection" : string.Empty,
                    Type = typeof(string),
                };
                return result;
            }).ToList();
            return connectionArguments;
        }

        /// <summary>
        /// Keeps the order of the configured arguments. Normal entries that no longer exist in the
        /// workflow are removed, and the rest take Type and Direction from the workflow. Workflow
        /// arguments not yet configured are appended. Non-Normal entries pass through unchanged. A
        /// null configured list returns the workflow list itself.
        /// </summary>
        private static List<ArgumentInformation> RefreshArgumentsInformation(List<ArgumentInformation> workflowArguments, List<ArgumentInformation> jsonArguments)
        {
            if (jsonArguments == null)
            {
                return workflowArguments;
            }

            var workflowArgumentsDictionary = workflowArguments.ToDictionary(
                    a => a.Name,
                    a => a);

            jsonArguments.RemoveAll(a => a.ArgumentType == ArgumentType.Normal && !workflowArgumentsDictionary.ContainsKey(a.Name));

            foreach (var jsonArgument in jsonArguments)
            {
                if (jsonArgument.ArgumentType == ArgumentType.Normal)
                {
                    var updatedInfo = workflowArgumentsDictionary[jsonArgument.Name];
                    jsonArgument.Type = updatedInfo.Type;
                    jsonArgument.Direction = updatedInfo.Direction;
                }
            }
            var intersection = workflowArguments.Where(a =>
                    !jsonArguments.Any(r => r.Name == a.Name));

            return jsonArguments.Union(intersection).ToList();
        }

        /// <summary>
        /// Requires a designer from Initialize, because _designer is dereferenced. The objects
        /// built here set no Type or Direction, so the merge copies their default values onto
        /// matching configured arguments.
        /// </summary>
        public List<ArgumentInformation> RefreshArgumentsInformation(List<ArgumentInformation> configuredArguments) =>
            RefreshArgumentsInformation(_designer.GetService<IAdvancedDocumentVariablesService>()
                    .GetArguments()
                    .Select(a =>
                    {
                        string name = a.GetName();

                        return new ArgumentInformation
                        {
                            Name = name,
                            DisplayName = name,
                            Tooltip = a.GetAnnotation(),
                            IsRequired = a.GetIsRequired() ?? false,
                            IsPrincipal = true
                        };
                    })
                .ToList(),
                configuredArguments);

        /// <summary>
        /// Returns null when the project keeps no JSON metadata, when the file is missing, or when
        /// reading or parsing fails. Failures are only traced. Embedded type names are ignored on
        /// read.
        /// </summary>
        private WorkflowInformation ReadJsonMetadata(string jsonPath)
        {
            try
            {
                if (HasJsonMetadata && _fileSystem.File.Exists(jsonPath))
                {
                    return JsonParser.DeserializeObject<WorkflowInformation>(
                        _fileSystem.File.ReadAllText(jsonPath),
                        TypeNameHandling.None);
                }
            }
            catch (Exception e)
            {
                e.Trace(null);
            }
            return null;
        }

        /// <summary>
        /// A null or empty path clears the pending icon and returns null without touching the
        /// stored extension. For example, "icons/logo.png" records ".png" and returns "logo.png".
        /// </summary>
        public string SetNewIcon(string filePath)
        {
            _newIconFilePath = filePath;
            if (string.IsNullOrEmpty(_newIconFilePath)) return null;
            _fileExtension = _fileSystem.Path.GetExtension(_newIconFilePath);
            return _fileSystem.Path.GetFileName(_newIconFilePath);
        }

        public string GetIconFullPath(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }

            // The icon sits beside the workflow file with the extension appended. For example,
            // "Main.xaml" and "logo.png" give "Main.xaml.png".
            return _serializer.FilePath + _fileSystem.Path.GetExtension(fileName);
        }

        public void SaveWorkflowInfo(
            WorkflowInformation workflowInfo,
            string workflowFileName = null)
        {
            // This is computed before the null default on the line marked 314 is applied. A call
            // without a file name therefore also counts as save-as.
            var isSaveAs = workflowFileName != _serializer.FilePath;
            void SaveIcon()
            {
                // Runs before the copy, so the current icon is removed only when the metadata no
                // longer names an original icon.
                DeleteIcon();
                if (isSaveAs)
                {
                    // On save-as with an icon already set and no new one picked, the current icon
                    // file becomes the copy source. If the target is the workflow itself, the path
                    // comparison below then skips the copy.
                    if (!string.IsNullOrEmpty(workflowInfo?.OriginalIconFileName))
                    {
                        if (_newIconFilePath == null)
                        {
                            _newIconFilePath = _serializer.FilePath + FileExtension;
                        }
                    }
                }
                if (string.IsNullOrEmpty(_newIconFilePath))
                {
                    return;
                }
                // A missing source is logged and skipped, and SaveJson still runs.
                if (!_fileSystem.File.Exists(_newIconFilePath))
                {
                    System.Diagnostics.Trace.TraceError("File " + _newIconFilePath + " not found.");
                    return;
                }
                var newPath = workflowFileName + FileExtension;
                if (newPath.IsPathEqual(_newIconFilePath))
                {
                    //The icon is the same, no actions needed.
                    return;
                }
                // Overwrites any icon already at the target path.
                _fileSystem.File.Copy(_newIconFilePath, newPath, true);
            }

            void SaveJson()
            {
                var json = JsonParser.SerializeObject(
                    workflowInfo,
                    TypeNameHandling.Auto,
                    Formatting.Indented,
                    NullValueHandling.Include);
                // When saving in place, this matches the sidecar path that Initialize reads.
                var jsonPath = workflowFileName + ".json";
                _fileSystem.File.WriteAllText(jsonPath, json);
            }

            void DeleteIcon()
            {
                if (string.IsNullOrEmpty(workflowInfo?.OriginalIconFileName))
                {
                    var currentIconFile = _serializer.FilePath + FileExtension;
                    if (_fileSystem.File.Exists(currentIconFile))
                        _fileSystem.File.Delete(currentIconFile);
                }
            }

            workflowFileName ??= _serializer.FilePath;
            // The serializer receives the information for every project type; only the icon and
            // JSON files depend on HasJsonMetadata.
            _serializer.SetWorkflowInformation(workflowInfo);
            if (HasJsonMetadata)
            {
                SaveIcon();
                SaveJson();
            }
            // Keeps an open designer's argument editor in sync with the saved arguments. It is
            // skipped when there is no designer or no editor service.
            _designer?.GetService<IArgumentPropertiesEditor>()?.UpdateArguments(workflowInfo.Arguments);
        }

        public async Task SaveWorkflowAsync()
        {
            // With a designer, the document service saves the open document by path; otherwise the
            // serializer writes the file itself.
            if (_designer != null)
            {
                await _documentService.SaveDocument(_serializer.FilePath);
            }
            else
            {
                _serializer.Save();
            }
        }
    }
}
