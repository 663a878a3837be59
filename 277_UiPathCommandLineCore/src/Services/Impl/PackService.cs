/*
 * Packs automation projects into NuGet packages for a command-line pack command, and records
 * telemetry derived from the same options. Run finds the project.json files under the given path
 * and packs them one after another through PackProjectJson. PackProjectJson clears a read-only
 * flag if one is set, builds publish settings, resolves package feeds and picks the version, then
 * hands off to PackProject. PackProject runs the packager under a process-wide semaphore, turns
 * failures into CommandException, and for projects with a schema below 4.0 merges the original
 * project.json back into the package and onto disk. Files whose read-only flag was cleared are
 * collected in a shared set and flagged read-only again in a finally block once packing ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.CommandLine.Core.Arguments;
using UiPath.CommandLine.Core.Arguments.Package;
using UiPath.CommandLine.Core.Clients;
using UiPath.CommandLine.Core.Exceptions;
using UiPath.CommandLine.Core.Extensions;
using UiPath.CommandLine.Core.Json;
using UiPath.CommandLine.Core.Models;
using UiPath.CommandLine.Core.Telemetry;
using UiPath.CommandLine.Core.Telemetry.Data;
using UiPath.CommandLine.Core.Telemetry.Data.Enums;
using UiPath.CommandLine.Core.Telemetry.Data.Operation;
using UiPath.CommandLine.Core.TraceSources;
using UiPath.CommandLine.Core.Utils;
using UiPath.CommandLine.Core.Utils.Contracts;
using UiPath.Orchestrator.Web.ClientV3;
using UiPath.Project;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Plugin.Workflow.Contracts.Publish;
using UiPath.Studio.ProjectPackager.Packager.Models;
using UiPath.Studio.ProjectPackager.Packager.Services;
using UiPath.Studio.Workflow.Shared.Utilities;
using Resources = UiPath.CommandLine.Core.Properties.UiPath_Extensions_CommandLine_Core;

namespace UiPath.CommandLine.Core.Services.Impl
{
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using UiPath.Studio.Contracts.Logs;
    using UiPath.Studio.Contracts.Packaging;

    public class PackService : ServiceBase<PackOptions>, IPackService
    {
        /// <summary>
        /// Static, so one instance is shared by every PackService in the process; with a count of
        /// 1, only one PackProject call can be inside the packager at a time.
        /// </summary>
        private static readonly SemaphoreSlim Semaphore = new SemaphoreSlim(1);

        private readonly IProjectPackagerService _projectPackagerService;
        private readonly IPathUtilService _pathUtilService;
        private readonly IPackageUtilService _packageUtilService;
        private readonly IPackageFeedsClient _packageFeedsClient;
        private readonly IOrchestratorConnectionData _orchestratorConnectionData;
        private readonly BusinessTraceSource _businessTraceSource;

        public PackService(
            IPackageFeedsClient packageFeedsClient,
            IOrchestratorConnectionData orchestratorConnectionData,
            IProjectPackagerService projectPackagerService,
            IPathUtilService pathUtilService,
            IPackageUtilService packageUtilService,
            BusinessTraceSource businessTraceSource)
        {
            _packageFeedsClient = packageFeedsClient;
            _orchestratorConnectionData = orchestratorConnectionData;
            _projectPackagerService = projectPackagerService;
            _pathUtilService = pathUtilService;
            _packageUtilService = packageUtilService;
            _businessTraceSource = businessTraceSource;
        }

        /// <summary>
        /// The operation name joins "Cli." with the runtime type name, so this class yields
        /// "Cli.PackService" and a subclass would report its own name.
        /// </summary>
        protected override ITelemetryData GetTelemetryData(PackOptions options)
        {
            var data = new PackOperationData($"Cli.{GetType().Name}")
            {
                VersioningMethod = GetVersioningMethod(options),
                OutputType = GetOutputType(options),
                ProjectNamesHashes = options.GetProjectNames(),
                ProjectIds = options.GetProjectIds(),
            };

            data.PopulateOperationData(options);
            data.PopulateOrchestratorData(options);

            return data;
        }

        /// <summary>
        /// A null OutputType (the option is nullable) or any unlisted value falls to the discard
        /// arm and is reported as OutputTypeOfTheProject.
        /// </summary>
        private static OutputType GetOutputType(PackOptions options) =>
            options.OutputType switch
            {
                PublishOutputType.OutputTypeOfTheProject => OutputType.OutputTypeOfTheProject,
                PublishOutputType.Process => OutputType.ProcessProject,
                PublishOutputType.Library => OutputType.LibraryProject,
                PublishOutputType.Tests => OutputType.TestProject,
                PublishOutputType.Objects => OutputType.ObjectsProject,
                _ => OutputType.OutputTypeOfTheProject
            };

        /// <summary>
        /// Arms are tested in order, so AutoVersion wins even when Version is also given. This is
        /// the same precedence PackProjectJson uses to set NewVersion.
        /// </summary>
        private static VersioningMethod GetVersioningMethod(PackOptions o) =>
            o switch
            {
                _ when o.AutoVersion => VersioningMethod.AutogeneratePackageVersion,
                _ when o.Version.HasContent() => VersioningMethod.DefineCustomPackageVersioning,
                _ => VersioningMethod.UseSpecifiedVersionInProject,
            };

        /// <summary>
        /// Returns true only when the file was read-only and the flag was cleared, which tells the
        /// caller the file must be restored later. If the file was not read-only, or on any
        /// exception such as a missing file or denied access, it returns false. Exceptions are
        /// traced, not thrown, so packing goes on.
        /// </summary>
        private bool RemovedReadOnlyAttributeFile(FileInfo fileInfo)
        {
            try
            {
                // Update file information
                fileInfo.Refresh();

                // Get the file's current attributes and remove file ReadOnly attribute
                var attributes = File.GetAttributes(fileInfo.FullName);
                if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // Masking with the complement clears only the ReadOnly bit and keeps every
                    // other attribute, e.g. Archive|ReadOnly becomes Archive.
                    File.SetAttributes(fileInfo.FullName, attributes & ~FileAttributes.ReadOnly);
                    return true;
                }
            }
            catch (Exception e)
            {
                _businessTraceSource.TraceInformation(
                    Resources.RemoveReadOnlyAttributeExceptionMessage,
                    e.Message.WrapPii());
            }

            return false;
        }

        /// <summary>
        /// Sets the ReadOnly bit and keeps the other attributes. Failures are only traced, so one
        /// file that cannot be restored does not stop the restore loop over the rest.
        /// </summary>
        private void AddReadOnlyAttributeFile(FileInfo fileInfo)
        {
            try
            {
                fileInfo.Refresh();
                var attributes = File.GetAttributes(fileInfo.FullName);
                File.SetAttributes(fileInfo.FullName, attributes | FileAttributes.ReadOnly);
            }
            catch (Exception e)
            {
                _businessTraceSource.TraceInformation(
                    Resources.AddReadOnlyAttributeExceptionMessage,
                    e.Message.WrapPii());
            }
        }

        /// <summary>
        /// Returns 0 once every project has packed. Projects are awaited one by one, so the first
        /// failure propagates out of the loop and the remaining projects are not packed.
        /// </summary>
        protected override async Task<int> Run(PackOptions o)
        {
            var projectPath = o.ProjectPath.Trim();

            // Filled by PackProjectJson and read back by RestoreModifiedAttributes.
            var filesModifiedAttributes = new HashSet<string>();
            _businessTraceSource.TraceInformation(Resources.PackStarted, projectPath.WrapPii());
            // Done before the try block, so a failure here throws before any file attribute has
            // been changed.
            _pathUtilService.EnsureDirectoryExists(o.DestinationFolder);
            IEnumerable<string> projectJsonPaths = _pathUtilService.GetProjectJsonPaths(projectPath);
            try
            {
                foreach (var path in projectJsonPaths)
                {
                    await PackProjectJson(path, o, filesModifiedAttributes);
                }
            }
            finally
            {
                // Runs on success and on failure, so files whose read-only flag was cleared get
                // the flag back.
                RestoreModifiedAttributes(filesModifiedAttributes);
            }

            return 0;
        }

        private async Task PackProjectJson(string projectJsonPath, PackOptions options, HashSet<string> filesModifiedAttributes)
        {
            _businessTraceSource.TraceInformation("Packing project: " + projectJsonPath.WrapPii());
            // The flag is cleared because project.json can be rewritten while packing, for example
            // by MergeAndUpdateProjectJsonFor18xProjects. The path is recorded only when a flag
            // was really removed.
            if (RemovedReadOnlyAttributeFile(new FileInfo(projectJsonPath)))
            {
                _ = filesModifiedAttributes.Add(projectJsonPath);
            }

            // SplitOutput drives both SplitOutput and SeparateRuntimeDependencies.
            var publishSettings = new ProjectPublishSettings()
            {
                IncludeAllPredefinedFeedModels = true,
                SplitOutput = options.SplitOutput,
                SeparateRuntimeDependencies = options.SplitOutput,
                RepositoryUrl = options.RepositoryUrl,
                RepositoryCommit = options.RepositoryCommit,
                RepositoryBranch = options.RepositoryBranch,
                RepositoryType = options.RepositoryType,
                ProjectUrl = options.ProjectUrl,
                ReleaseNotes = options.ReleaseNotes
            };

            // Feeds are resolved again for each project.json, not once per run.
            var (disabledNugetSourceMessage, packageSources) = await FeedUtil.GetPackageSourceInfoList(
                _packageFeedsClient,
                _orchestratorConnectionData,
                options,
                options.DisableBuiltInNugetFeeds,
                _businessTraceSource);

            if (!string.IsNullOrEmpty(disabledNugetSourceMessage))
            {
                _businessTraceSource.TraceInformation(disabledNugetSourceMessage);
            }

            // The parse result is discarded, so an unreadable version does not stop packing. The
            // code continues with whatever value TryParse left in the out variable.
            _ = ProjectVersion.TryParse(_packageUtilService.GetAutomationProjectVersion(projectJsonPath), out var currentPackageVersion);

            // With AutoVersion the new version is computed from the current one. Otherwise an
            // explicit Version is parsed, again ignoring parse failure. With neither, NewVersion
            // stays unset and the project's own version is kept.
            if (!options.AutoVersion)
            {
                if (options.Version.HasContent())
                {
                    _ = ProjectVersion.TryParse(options.Version, out ProjectVersion newVersion);
                    publishSettings.NewVersion = newVersion;
                }
            }
            else
            {
                publishSettings.NewVersion = ProjectVersion.NextVersion(currentPackageVersion);
            }

            // The project's output type is overridden only when the option was given.
            if (options.OutputType.HasValue)
            {
                publishSettings.PublishOutputType = options.OutputType.Value;
            }

            // The returned version is not needed here and is discarded.
            _ = await PackProject(projectJsonPath, currentPackageVersion, options.DestinationFolder, publishSettings, packageSources);
        }

        private void RestoreModifiedAttributes(HashSet<string> filesModifiedAttributes)
        {
            // Files deleted during packing are skipped, so the attribute is put back only on paths
            // that still exist.
            IEnumerable<string> filesModifiedAttributesStillExist = filesModifiedAttributes.Where(projectJsonPath => File.Exists(projectJsonPath));

            foreach (string projectJsonPath in filesModifiedAttributesStillExist)
            {
                AddReadOnlyAttributeFile(new FileInfo(projectJsonPath));
            }
        }

        /// <summary>
        /// Returns the version the package ended up with. The packager is called under the shared
        /// semaphore, so concurrent calls wait in turn.
        /// </summary>
        public async Task<ProjectVersion> PackProject(
            string projectPath,
            ProjectVersion currentVersion,
            string destinationFolder,
            PublishSettings settings,
            IEnumerable<PackageSourceInfo> packageSources)
        {
            // The version counts as coming from the project file when the new version equals the
            // current one, or when both are null. That selects NoUpdate; any differing new version
            // selects UpdateMinor.
            var isVersionFromProjectFile = settings.CurrentVersion == settings.NewVersion ||
                                           (settings.NewVersion is null && settings.CurrentVersion is null);

            // project.json is read before packing and outside the try block. If the read fails,
            // the flag is false and only the later schema merge is skipped.
            var projectModelExtracted = ExtractProjectModel(projectPath, out ProjectModel projectModel);

            try
            {
                await Semaphore.WaitAsync();

                // The progress callback runs synchronously, so step messages are traced in the
                // order the packager reports them. Log warnings start on a new line so they break
                // the inline progress text.
                var result = await _projectPackagerService.PackProjectExternal(
                    projectPath: projectPath,
                    publishMode: isVersionFromProjectFile ? UpdateProjectVersionEnum.NoUpdate : UpdateProjectVersionEnum.UpdateMinor,
                    settings: settings,
                    progress: new SynchronousProgress<PackingProgress>(p =>
                    {
                        // Steps with no text map to null and print nothing.
                        var text = GetTextForStep(p.CurrentStep);
                        if (text != null)
                            _businessTraceSource.TraceInlineInformation(text);
                    }),
                    onLog: (e) => _businessTraceSource.TraceInlineWarning(Environment.NewLine + e.FormattedMessage),
                    restoreContext: new PackageRestoreContext(packageSources.ToList()),
                    outputPath: destinationFolder);

                // A missing package result or NuGet file path counts as failure. The message is
                // built from result.Exception, with empty strings when there is no inner
                // exception. The throw happens inside the try block, so it passes through the
                // catch clauses below.
                if (result.BuildPackageResult is null || result.BuildPackageResult.NuGetFilePath is null)
                {
                    Exception exception = result.Exception;
                    throw new CommandException(
                        message: string.Format(
                            Resources.PackFailedGeneric,
                            exception.Message,
                            exception.StackTrace,
                            exception.InnerException?.Message ?? string.Empty,
                            exception.InnerException?.StackTrace ?? string.Empty));
                }

                //Support packing 20.4.x- packages that have no schema version in project.json
                //and define dependencies whose versions contain non-digit characters in json arrays
                if (projectModelExtracted && projectModel.SchemaVersion < new Version(4, 0))
                {
                    // The merge runs only when project.json was read successfully and its schema
                    // version is below 4.0.
                    await MergeAndUpdateProjectJsonFor18xProjects(projectPath, projectModel, result);
                }

                // Reports the package id and version taken from the built package, plus the output
                // folder.
                _businessTraceSource.TraceInformation(
                    string.Format(
                        Resources.PackagedProject,
                        result.BuildPackageResult.NuGetPackage.Id.WrapPii(),
                        result.BuildPackageResult.NuGetPackage.Version,
                        destinationFolder.WrapPii()));
            }
            catch (ArgumentException e)
            {
                // Ends any inline progress line before the error is written.
                _businessTraceSource.TraceInformation(Environment.NewLine);
                // Only an ArgumentException whose message is exactly "publishSettings" is reported
                // as an output-type error. Any other ArgumentException is rethrown unchanged.
                if (e.Message == "publishSettings")
                {
                    throw new CommandException(
                        message: string.Format(Resources.PackOutputTypeError, settings.PublishOutputType.ToString()));
                }

                throw;
            }
            catch (Exception e)
            {
                _businessTraceSource.TraceInformation(Environment.NewLine);
                // ToString keeps the exception type, message and stack trace in the command error.
                throw new CommandException(message: e.ToString());
            }
            finally
            {
                // Released in finally so a waiting pack can proceed after a failure.
                _ = Semaphore.Release();
            }

            // Precedence is the new version, then the current version from settings, then the
            // version passed in by the caller.
            return settings.NewVersion ?? settings.CurrentVersion ?? currentVersion;
        }

        private bool ExtractProjectModel(string projectPath, out ProjectModel projectModel)
        {
            // On failure every reader message is traced and false is returned. The caller then
            // leaves projectModel unused.
            bool readSucceeded = ProjectJson.Read(projectPath, out projectModel, out string[] messages);
            if (!readSucceeded)
            {
                foreach (var message in messages) _businessTraceSource.TraceInformation(
                    string.Format(Resources.ProjectJsonReadWarning, message));

                return false;
            }

            _businessTraceSource.TraceInformation(
                string.Format(Resources.DetectedSchemaVersion, projectModel.SchemaVersion));
            return true;
        }

        private async Task MergeAndUpdateProjectJsonFor18xProjects(
            string projectPath, ProjectModel projectModel, PackResult result)
        {
            // The package's project.json is read from the built .nupkg file.
            _businessTraceSource.TraceInformation(Resources.SchemaVersionLowerThan4);
            var projectJsonInPackage = await ProjectJson.ReadFromPackage(result.BuildPackageResult.NuGetFilePath);
            // projectVersion is saved first because merging the on-disk project.json would replace
            // it with the file's value.
            var packVersion = projectJsonInPackage.GetValue("projectVersion").Value<string>();

            // Union array handling keeps array entries from both documents, so the original
            // dependency entries survive next to the packaged ones.
            projectJsonInPackage.Merge(projectModel.ProjectJObject, new JsonMergeSettings
            {
                MergeArrayHandling = MergeArrayHandling.Union
            });
            // Restores the version the packager wrote into the package.
            projectJsonInPackage["projectVersion"] = packVersion;
            // The merged JSON is written back into the package and then onto the source
            // project.json.
            await ProjectJson.WriteInPackage(result.BuildPackageResult.NuGetFilePath, projectJsonInPackage);

            // Passing false overwrites the file instead of appending; the output is indented JSON.
            using (var txtWriter = new StreamWriter(projectPath, false))
            using (var jsonWriter = new JsonTextWriter(txtWriter) { Formatting = Formatting.Indented })
                await projectJsonInPackage.WriteToAsync(jsonWriter);
        }

        private string GetTextForStep(StepProgressEnum step)
        {
            // Start steps print inline text. Each Done step appends a newline to close the line
            // its Start step opened.
            return step switch
            {
                StepProgressEnum.BuildDone => Resources.StepDone + Environment.NewLine,
                StepProgressEnum.StepStartBuild => Resources.StepStartBuild,
                StepProgressEnum.CompilationDone => Resources.StepDone + Environment.NewLine,
                StepProgressEnum.StepStartCompilation => Resources.StepStartCompilation,
                StepProgressEnum.SigningDone => Resources.StepDone + Environment.NewLine,
                StepProgressEnum.StepStartSigning => Resources.StepStartSigning,
                _ => null
            };
        }

        public ProjectVersion GetCurrentVersion(string projectPath)
        {
            // Parses the same way as PackProjectJson and ignores the parse result.
            _ = ProjectVersion.TryParse(_packageUtilService.GetAutomationProjectVersion(projectPath), out var currentPackageVersion);
            return currentPackageVersion;
        }

        /// <summary>
        /// Calls the callback directly on the reporting thread. Unlike Progress&lt;T&gt;, it does
        /// not post reports to a captured synchronization context, so trace output stays in step
        /// order.
        /// </summary>
        private class SynchronousProgress<T> : IProgress<T>
        {
            private readonly Action<T> _progressReportAction;

            public SynchronousProgress(Action<T> progressReportAction)
            {
                _progressReportAction = progressReportAction;
            }

            public void Report(T value)
            {
                _progressReportAction.Invoke(value);
            }
        }
    }
}
