/*
 * Runs every test project listed in a configuration file concurrently against Orchestrator and
 * turns each run into a report file. For each project it packs the project by starting the CLI
 * again as a child process, uploads the package, makes sure a release exists for it, creates a
 * test set from that release, optionally overwrites the test set's input arguments from a JSON
 * file, then starts the execution and polls it every 20 seconds, re-executing failed or canceled
 * test cases while retries remain. Each poll writes a snapshot in the native report format to a
 * temporary file, which is finally copied, or converted to JUnit, into the artifacts directory.
 * Failures are caught per project, and the process exit code is 0 only when every project returned
 * 0, either by passing or by having ContinueOnError set.
 */
namespace UiPath.CommandLine.Core.Services.Impl
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;

    using TelemetryClient.Util;

    using UiPath.CommandLine.Core.Arguments;
    using UiPath.CommandLine.Core.Arguments.Test;
    using UiPath.CommandLine.Core.Clients;
    using UiPath.CommandLine.Core.Exceptions;
    using UiPath.CommandLine.Core.Extensions;
    using UiPath.CommandLine.Core.IdentityHandlers.Extensions;
    using UiPath.CommandLine.Core.Models;
    using UiPath.CommandLine.Core.Models.Reporting;
    using UiPath.CommandLine.Core.Properties;
    using UiPath.CommandLine.Core.Telemetry;
    using UiPath.CommandLine.Core.Telemetry.Data;
    using UiPath.CommandLine.Core.Telemetry.Data.Operation;
    using UiPath.CommandLine.Core.TraceSources;
    using UiPath.CommandLine.Core.Utils;
    using UiPath.CommandLine.Core.Utils.Contracts;
    using UiPath.Orchestrator.Web.ClientV3;

    using UiPath.Project;

    using IConsole = UiPath.CommandLine.Core.Utils.IConsole;

    /// <summary>
    /// Runs given test set(s) and collects the test results.
    /// </summary>
    public class ParallelTestsService : ServiceBase<ParallelTestsOptions>
    {
        /// <summary>
        /// Typed Orchestrator clients used for test set lookup and update, test set creation,
        /// start, re-execution and cancellation, execution polling, releases and robot logs; the
        /// package upload instead goes through a processes client built from the transient factory.
        /// </summary>
        private readonly ITestSetsClient _testSetsClient;
        private readonly ITestAutomationClient _testAutomationClient;
        private readonly ITestSetExecutionsClient _testSetExecutionsClient;
        private readonly IReleasesClient _releasesClient;
        private readonly IRobotLogsClient _robotLogsClient;
        /// <summary>
        /// Builds the processes client around the single-use HTTP client from the connection data,
        /// so the upload can carry its own correlation header.
        /// </summary>
        private readonly IOrchestratorTransientClientFactory _orchestratorTransientClientFactory;
        /// <summary>
        /// Supplies the HTTP clients, API version and folder feed id used for upload, plus the
        /// special HTTP client used when the test set is written back with new input arguments.
        /// </summary>
        private readonly IOrchestratorConnectionData _orchestratorConnectionData;
        /// <summary>
        /// Raises CancellationRequested when the user cancels from the console; each running test
        /// set subscribes for the duration of its monitoring loop.
        /// </summary>
        private readonly IConsole _console;
        private readonly IPackageUtilService _packageUtilService;
        private readonly IUploadPackageUtilService _uploadPackageUtilService;
        private readonly BusinessTraceSource _businessTraceSource;
        /// <summary>
        /// Seconds between two execution polls, also used as the wait between re-execution attempts
        /// and shown in the progress message.
        /// </summary>
        private const int TestResultsPollIntervalSeconds = 20;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParallelTestsService"/> class.
        /// </summary>
        /// <param name="testSetsClient">
        /// The test sets client.
        /// </param>
        /// <param name="testAutomationClient">
        /// The test automation client.
        /// </param>
        /// <param name="testSetExecutionsClient">
        /// The test set executions client.
        /// </param>
        /// <param name="releasesClient">
        /// The releases client.
        /// </param>
        /// <param name="robotLogsClient">
        /// The robot logs client.
        /// </param>
        /// <param name="orchestratorTransientClientFactory">
        /// A factory to create orchestrator clients when a transient account connection is used.
        /// </param>
        /// <param name="orchestratorConnectionData">
        /// The orchestrator connection data.
        /// </param>
        /// <param name="console">
        /// An implementation of the <see cref="IConsole"/> interface allowing ParallelTestsService to write on console and
        /// handle CancelKeyPress event.
        /// </param>
        /// <param name="packageUtilService">
        /// An implementation of the <see cref="IPackageUtilService"/> interface.
        /// </param>
        /// <param name="uploadPackageUtilService">
        /// An implementation of the <see cref="IUploadPackageUtilService"/> interface.
        /// </param>
        /// <param name="businessTraceSource">
        /// The business trace source instance.
        /// </param>
        public ParallelTestsService(
            ITestSetsClient testSetsClient,
            ITestAutomationClient testAutomationClient,
            ITestSetExecutionsClient testSetExecutionsClient,
            IReleasesClient releasesClient,
            IRobotLogsClient robotLogsClient,
            IOrchestratorTransientClientFactory orchestratorTransientClientFactory,
            IOrchestratorConnectionData orchestratorConnectionData,
            IConsole console,
            IPackageUtilService packageUtilService,
            IUploadPackageUtilService uploadPackageUtilService,
            BusinessTraceSource businessTraceSource)
        {
            // Dependencies are stored exactly as passed in; the constructor does no validation of
            // its own.
            _testSetsClient = testSetsClient;
            _testAutomationClient = testAutomationClient;
            _testSetExecutionsClient = testSetExecutionsClient;
            _releasesClient = releasesClient;
            _robotLogsClient = robotLogsClient;
            _orchestratorTransientClientFactory = orchestratorTransientClientFactory;
            _orchestratorConnectionData = orchestratorConnectionData;
            _console = console;
            _packageUtilService = packageUtilService;
            _uploadPackageUtilService = uploadPackageUtilService;
            _businessTraceSource = businessTraceSource;
        }

        /// <inheritdoc />
        protected override ITelemetryData GetTelemetryData(ParallelTestsOptions options)
        {
            // The operation name is "Cli." plus the runtime type name, for example
            // "Cli.ParallelTestsService" for this class; the folder name is recorded only in
            // hashed form, and the configuration file flag is true only when the path has content.
            var operationData = new ParallelTestsOperationData("Cli." + GetType().Name)
            {
                TestConfigurationFilePathIsSet = options.TestsConfigurationFilePath?.HasContent() ?? false,
                OrchestratorFolderHash = options.OrganizationUnit.HashOut(),
                TestReportType = options.TestReportType
            };
            // Shared operation and Orchestrator fields are filled from the options after the
            // specific ones are set.
            operationData.PopulateOperationData(options);
            operationData.PopulateOrchestratorData(options);

            return operationData;
        }

        /// <inheritdoc />
        protected override async Task<int> Run(ParallelTestsOptions options)
        {
            // Each entry becomes one independently processed test project; the parser decides what
            // happens with a missing or malformed configuration file.
            var testProjectsConfigurations =
                TestProjectConfigurationParser.GetProjectConfigurations(options.TestsConfigurationFilePath);

            // Checked before any packing or upload starts, so an unsupported report type fails the
            // whole command with exit code 1 and nothing is sent to Orchestrator.
            var reportType = await ReportUtil.GetType(options.TestReportType);
            if (reportType == ConversionType.BadType)
            {
                _businessTraceSource.TraceError(string.Format(UiPath_Extensions_CommandLine_Core.TestTypeUnsupported, reportType));
                return 1;
            }

            // The artifacts directory is required downstream for pack logs and reports, so an
            // empty value is replaced with a fresh random folder under the system temp path and a
            // warning is logged.
            if (string.IsNullOrEmpty(options.ExecutionArtifactsDirectoryPath))
            {
                _businessTraceSource.TraceWarning(string.Format(UiPath_Extensions_CommandLine_Core.Parallel_WarningExecutionArtifactDirectoryDoesNotExist, options.ExecutionArtifactsDirectoryPath));
                options.ExecutionArtifactsDirectoryPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            }

            // Created up front so that concurrent projects writing pack logs and reports into it
            // never race to create it.
            if (!Directory.Exists(options.ExecutionArtifactsDirectoryPath))
            {
                Directory.CreateDirectory(options.ExecutionArtifactsDirectoryPath);
                _businessTraceSource.TraceInformation(UiPath_Extensions_CommandLine_Core.Parallel_CreatedPathForExecutionArtifacts, options.ExecutionArtifactsDirectoryPath);
            }

            // All projects start together and run concurrently; ProcessTestProject handles its own
            // exceptions and returns 0 or 1, so WhenAll completes with one code per project rather
            // than faulting on the first error.
            var finalResults = await Task.WhenAll(testProjectsConfigurations.Select(async config =>
            {
                return await this.ProcessTestProject(options, config, reportType);
            }));

            // Any single non-zero project result makes the command fail; for example results {0,
            // 1, 0} give 1.
            return finalResults.All(result => result == 0) ? 0 : 1;
        }

        #region Private methods
        /// <summary>
        /// Drives one test project end to end and returns 0 on success or when ContinueOnError is
        /// set, otherwise 1. Exceptions from any step are routed to HandleFailure, which uses
        /// tempTestResultsPath and testSetDescriptor to decide whether a partial report can still
        /// be produced.
        /// </summary>
        private async Task<int> ProcessTestProject(ParallelTestsOptions options, TestProjectConfiguration config, ConversionType reportType)
        {
            // set for the scope of the try/catch so we have the reference in the catch if an exception
            // happens after an execution was started
            string tempTestResultsPath = null;
            TestUtils.TestSetDescriptor testSetDescriptor = null;
            try
            {
                // One correlation id per project ties the upload request header to the wait for
                // the upload's background tasks.
                var correlationId = Guid.NewGuid();

                // A configured timeout of 0 means no limit, a negative one means 120 minutes,
                // anything else is taken as seconds.
                var testCaseTimeout = GetTimeout(config.Timeout);
                testSetDescriptor = await CreateTransientTestSet(options, config, correlationId);
                // Package name and version of the only package in the freshly created descriptor,
                // used as a prefix in every log line for this project.
                var testSetLogIdentifier = $"{testSetDescriptor.Packages[0].Name}_{testSetDescriptor.Packages[0].Version}";
                // Input arguments are applied before the execution starts so the run sees them;
                // without a parameters file this is a no-op.
                await UpdateTestSetInputParameters(testSetLogIdentifier, testSetDescriptor, config.ParametersFilePath, testCaseTimeout);

                _businessTraceSource.TraceInformation(
                    UiPath_Extensions_CommandLine_Core.Parallel_TestSetStarted,
                    testSetLogIdentifier.WrapPii(),
                    testSetDescriptor.Name.WrapPii(),
                    options.OrchestratorUrl.WrapPii(),
                    options.OrchestratorTenant.WrapPii(),
                    testCaseTimeout.HasValue ? testCaseTimeout.Value.TotalSeconds.ToString(CultureInfo.InvariantCulture) : "MAX");

                // The path is only reserved here; the file appears when the first poll writes its
                // snapshot, which is what HandleFailure checks to tell a started execution from
                // one that never ran.
                tempTestResultsPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

                // A false result means the monitoring was canceled by the timeout; it is turned
                // into an exception so HandleFailure can still publish the partial results
                // gathered so far.
                if (!await ExecuteAndMonitorTestSet(
                    testSetDescriptor,
                    tempTestResultsPath,
                    config.AttachRobotLogs,
                    config.RetryCount,
                    testCaseTimeout))
                {
                    throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.Parallel_TestExecutionCouldNotBeFinished, testSetLogIdentifier));
                }
                // Reads the last saved snapshot, writes the report into the artifacts directory
                // and reports whether every test case succeeded.
                bool areAllTestCasesSucceeded = await GetTestSetSuccessStatusAndPublishReport(
                       options,
                       options.ExecutionArtifactsDirectoryPath,
                       tempTestResultsPath,
                       reportType,
                       testSetDescriptor);

                // Failed test cases still yield 0 when ContinueOnError is set; otherwise only a
                // fully successful run yields 0.
                bool conditionForFailFast = areAllTestCasesSucceeded || config.ContinueOnError;
                return conditionForFailFast ? 0 : 1;
            }
            catch (Exception ex)
            {
                return await HandleFailure(
                    options,
                    testSetDescriptor,
                    config,
                    tempTestResultsPath,
                    reportType,
                    ex);
            }
        }

        /// <summary>
        /// Logs the failure of one project and, when an execution had already produced results,
        /// still publishes the report from the last snapshot. Report generation errors are only
        /// logged as warnings so they never hide the original exception. The return value follows
        /// ContinueOnError alone, since the run is already known to have failed.
        /// </summary>
        private async Task<int> HandleFailure(
            ParallelTestsOptions options,
            TestUtils.TestSetDescriptor testSetDescriptor,
            TestProjectConfiguration config,
            string tempTestResultsPath,
            ConversionType reportType,
            Exception ex)
        {
            // The descriptor can be null when packing, upload or test set creation failed, so the
            // identifier may have to come from the project file instead.
            var testSetLogIdentifier = GetTestSetLogIdentifier(testSetDescriptor, config);

            if (TestSetExecutionStarted(testSetDescriptor, tempTestResultsPath))
            {
                try
                {
                    await GetTestSetSuccessStatusAndPublishReport(
                        options,
                        options.ExecutionArtifactsDirectoryPath,
                        tempTestResultsPath,
                        reportType,
                        testSetDescriptor);
                }
                catch (Exception reportEx)
                {
                    _businessTraceSource.TraceWarning(string.Format(
                        UiPath_Extensions_CommandLine_Core.Parallel_BuildReportGenerationError,
                        testSetLogIdentifier.WrapPii(), reportEx));
                }
            }
            else
            {
                _businessTraceSource.TraceError(string.Format(UiPath_Extensions_CommandLine_Core.Parallel_BuildReportTestSetStartError, testSetLogIdentifier.WrapPii()));
            }
            // The original exception is always logged here, together with the ContinueOnError
            // setting in lowercase ("true" or "false").
            _businessTraceSource.TraceError(string.Format(UiPath_Extensions_CommandLine_Core.Parallel_ErrorResultWithContinueOnError, testSetLogIdentifier.WrapPii(), config.ContinueOnError.ToString().ToLowerInvariant(), ex));

            bool conditionForFailFast = config.ContinueOnError;
            return conditionForFailFast ? 0 : 1;
        }

        /// <summary>
        /// Prefers "name_version" from the first package of the descriptor; falls back to the
        /// package name read from the project path when no descriptor or no package exists.
        /// </summary>
        private string GetTestSetLogIdentifier(TestUtils.TestSetDescriptor testSetDescriptor, TestProjectConfiguration config)
        {
            return testSetDescriptor is not null && testSetDescriptor.Packages.Count > 0
                ? $"{testSetDescriptor.Packages[0].Name}_{testSetDescriptor.Packages[0].Version}"
                : _packageUtilService.GetPackageName(config.ProjectPath);
        }

        private static bool TestSetExecutionStarted(TestUtils.TestSetDescriptor testSetDescriptor, string tempTestResultsPath)
        {
            // If testSetDescriptor is not null, the transient test set was created, but the execution may not have started
            // If the temp results file exists at this point it means the test set execution was started and at least one poll for results was successful
            return testSetDescriptor is not null && Path.Exists(tempTestResultsPath);
        }

        /// <summary>
        /// Turns a project path into a runnable test set: resolves and checks the path, packs into
        /// a fresh temp folder, uploads and deploys the package, then creates a test set for the
        /// resulting release. Any step that cannot continue throws CommandException, which reaches
        /// HandleFailure through ProcessTestProject.
        /// </summary>
        private async Task<TestUtils.TestSetDescriptor> CreateTransientTestSet(
            ParallelTestsOptions options,
            TestProjectConfiguration projectConfiguration,
            Guid correlationId)
        {
            // Relative project paths are resolved against the projects root directory when one is
            // given; fully qualified paths are kept, and without a root a relative path is left as
            // is and resolved against the working directory by the file check. The resolved path
            // is written back into the configuration object, so later uses see it too.
            if (!string.IsNullOrEmpty(options.ProjectsRootDirectoryPath) && !Path.IsPathFullyQualified(projectConfiguration.ProjectPath))
            {
                projectConfiguration.ProjectPath = Path.Combine(options.ProjectsRootDirectoryPath, projectConfiguration.ProjectPath);
            }

            if (!projectConfiguration.ProjectPath.HasContent() || !File.Exists(projectConfiguration.ProjectPath))
            {
                throw new CommandException(
                    string.Format(
                        UiPath_Extensions_CommandLine_Core.InvalidProjectJsonPath,
                        projectConfiguration.ProjectPath,
                        Environment.UserName));
            }

            // A GUID in "N" format (32 hex digits, no dashes) keeps concurrent projects from
            // sharing a pack folder, so PublishTransient only sees this project's package.
            var tempPackFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tempPackFolder);

            var packageVersion = await PackTransient(
                projectConfiguration,
                options,
                tempPackFolder);

            var packageName = _packageUtilService.GetPackageName(projectConfiguration.ProjectPath);

            var testSetLogIdentifier = $"{packageName}_{packageVersion}";

            var packageReleaseId = await PublishTransient(
                tempPackFolder,
                options,
                correlationId,
                testSetLogIdentifier);

            // A null id means no release matched the uploaded package after deployment, so no test
            // set can be created.
            if (packageReleaseId == null)
            {
                throw new CommandException(UiPath_Extensions_CommandLine_Core.InternalDeploymentError);
            }

            // The "O" round-trip format puts a full UTC timestamp in the name, so packing the same
            // version again yields a distinct test set name.
            var testSetName = $"CI_{packageName}_{packageVersion}_{DateTime.UtcNow:O}";

            return await CreateTestSet(
                options,
                testSetName,
                packageName,
                packageVersion.ToString(),
                (long)packageReleaseId,
                folderName: options.OrganizationUnit);
        }

        /// <summary>
        /// Reads the version string from the project and parses it; the success flag of TryParse is
        /// discarded, so whatever TryParse leaves in the out value is returned even when parsing
        /// fails.
        /// </summary>
        private ProjectVersion GetCurrentVersion(string projectPath)
        {
            _ = ProjectVersion.TryParse(_packageUtilService.GetAutomationProjectVersion(projectPath), out var currentVersion);
            return currentVersion;
        }

        /// <summary>
        /// Packs the project under a new prerelease version and returns that version. The pack
        /// output is always saved to a log file in the artifacts directory before the exit code is
        /// checked, so failed packs leave their output behind. Unexpected exceptions are wrapped in
        /// CommandException; existing CommandExceptions pass through unchanged.
        /// </summary>
        private async Task<ProjectVersion> PackTransient(TestProjectConfiguration projectConfiguration, ParallelTestsOptions options, string destinationFolder)
        {
            // Stays empty if an exception is thrown before the version is computed, so the wrapped
            // error message then carries an empty identifier.
            string testPackageLogIdentifier = string.Empty;
            try
            {
                ProjectVersion currentVersion = GetCurrentVersion(projectConfiguration.ProjectPath);
                // The next version is derived automatically in Semver mode and then marked as
                // prerelease, so each transient test package gets a fresh version instead of
                // reusing the project's own.
                var newVersion = ProjectVersion.SetIsPrerelease(ProjectVersion.NextVersion(currentVersion, ProjectVersionMode.Semver, ProjectVersionUpdateType.Auto), true);
                var packageName = _packageUtilService.GetPackageName(projectConfiguration.ProjectPath);
                testPackageLogIdentifier = $"{packageName}_{newVersion}";
                _businessTraceSource.TraceInformation(
                                UiPath_Extensions_CommandLine_Core.Parallel_StartPack, testPackageLogIdentifier, projectConfiguration.ProjectPath);

                (int cliExitCode, List<string> outputLines) = await StartPackInDifferentProcessAndRecordOutput(projectConfiguration, options, destinationFolder, newVersion, testPackageLogIdentifier);

                // Written regardless of the exit code so the log is available when the next check
                // throws.
                await WriteProjectPackOutputToLogsFile(packageName, newVersion.ToString(), options.ExecutionArtifactsDirectoryPath, outputLines);

                // Only the child process exit code decides success; the collected output is not
                // inspected.
                if (cliExitCode == 0)
                {
                    _businessTraceSource.TraceInformation(
                        UiPath_Extensions_CommandLine_Core.Parallel_SucceededPackagingTransientTestProject, testPackageLogIdentifier, projectConfiguration.ProjectPath, options.ExecutionArtifactsDirectoryPath);
                }
                else
                {
                    throw new CommandException(string.Format(
                        UiPath_Extensions_CommandLine_Core.Parallel_FailedPackagingTransientTestProject,
                        testPackageLogIdentifier,
                        projectConfiguration.ProjectPath,
                        options.ExecutionArtifactsDirectoryPath));
                }

                return newVersion;
            }
            catch (Exception ex) when (ex is not CommandException)
            {
                throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.Parallel_TestPackagingFailed, testPackageLogIdentifier, ex));
            }
        }

        /// <summary>
        /// Packs by launching the current executable again with pack arguments and collecting its
        /// output. When the current process is hosted by dotnet.exe, the executable is the host, so
        /// the CLI dll path and the "package" verb are put in front of the pack arguments. Standard
        /// output and standard error lines are gathered into one list, and null lines, which mark
        /// the end of a stream, are skipped.
        /// </summary>
        private static async Task<(int ExitCode, List<string> OutputLines)> StartPackInDifferentProcessAndRecordOutput(TestProjectConfiguration projectConfiguration, ParallelTestsOptions options, string destinationFolder, ProjectVersion newVersion, string testPackageLogIdentifier)
        {
            var processPath = Process.GetCurrentProcess().MainModule?.FileName;

            string args = GetPackagePackInlineArguments(projectConfiguration, options, destinationFolder, newVersion.ToString());

            // Under a dotnet.exe host the CLI dll cannot be found from the process path, so
            // CliDirectoryPath must be given; without it packing fails with a CommandException.
            if (processPath.EndsWith("dotnet.exe"))
            {
                if (string.IsNullOrEmpty(options.CliDirectoryPath))
                {
                    throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.Parallel_TestPackagingDotnetCliPathError, testPackageLogIdentifier));
                }

                // CliDirectoryPath may name the dll itself or the folder that contains it; in the
                // second case "selvorio.dll" is appended.
                var processArgsPrefix = options.CliDirectoryPath.EndsWith("selvorio.dll") ? options.CliDirectoryPath : Path.Combine(options.CliDirectoryPath, "selvorio.dll");
                args = $"\"{EscapeArgument(processArgsPrefix)}\" package {args}";
            }

            // No shell and no window; both streams are redirected so the output can be written to
            // the pack log file.
            var cliPackProcess = new Process
            {
                StartInfo = new ProcessStartInfo(processPath, args)
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                },
                EnableRaisingEvents = true
            };

            var outputLines = new List<string>();
            // The handler parameter named args shadows the outer argument string only inside the
            // lambda.
            cliPackProcess.OutputDataReceived += new DataReceivedEventHandler((_, args) =>
            {
                if (args.Data != null)
                {
                    outputLines.Add(args.Data);
                }
            });
            cliPackProcess.ErrorDataReceived += new DataReceivedEventHandler((_, args) =>
            {
                if (args.Data != null)
                {
                    outputLines.Add(args.Data);
                }
            });

            cliPackProcess.Start();
            // Asynchronous reading has to start after Start and before waiting, so neither
            // redirected stream fills up and blocks the child process.
            cliPackProcess.BeginOutputReadLine();
            cliPackProcess.BeginErrorReadLine();

            await cliPackProcess.WaitForExitAsync();

            // ExitCode is read only after WaitForExitAsync has completed, when the process has
            // exited.
            return (cliPackProcess.ExitCode, outputLines);
        }

        private static async Task WriteProjectPackOutputToLogsFile(string packageName, string version, string destinationFolder, List<string> outputLines)
        {
            // The timestamp uses hyphens instead of colons so it is valid in Windows file names,
            // and the K specifier adds the UTC marker "Z"; the name looks like
            // "name-version_timestamp_pack-log.log".
            await File.WriteAllLinesAsync(Path.Combine(destinationFolder, $"{packageName}-{version}_{DateTime.UtcNow:yyyy-MM-ddTHH-mm-ss.fffffffK}_pack-log.log"), outputLines);
        }

        /// <summary>
        /// Escapes a value so it survives being wrapped in double quotes on a Windows-style command
        /// line: backslashes directly before a quote are doubled and the quote becomes \", and
        /// trailing backslashes are doubled so they do not escape the closing quote. For example
        /// a\"b becomes a\\\"b, and C:\out\ becomes C:\out\\ before quoting.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            // Null or empty values are returned unchanged; callers only pass values they have
            // already checked or that are always present.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            return Regex.Replace(escaped, @"(\\+)$", "$1$1");
        }

        /// <summary>
        /// Builds the argument string for the child pack process from the project configuration and
        /// the command options. Repository and metadata values are added whenever they are not
        /// null, so an empty string still produces an empty quoted argument, while Orchestrator
        /// connection and credential values are added only when non-empty. Boolean options become
        /// bare flags without a value.
        /// </summary>
        private static string GetPackagePackInlineArguments(TestProjectConfiguration config, ParallelTestsOptions options, string destinationFolder, string version)
        {
            var builder = new StringBuilder();

            // The project path, output folder and every free-text value are quoted and escaped so
            // spaces and quotes stay inside one argument.
            builder.Append($"pack \"{EscapeArgument(config.ProjectPath)}\"");
            builder.Append($" --output \"{EscapeArgument(destinationFolder)}\"");
            // The version string comes from ProjectVersion and is quoted but not escaped.
            builder.Append($" --version \"{version}\"");
            // The child process is asked to produce a tests package, which is what the test set is
            // later created from.
            builder.Append($" --outputType \"Tests\"");
            builder.Append($" --traceLevel \"{options.TraceLevel}\"");

            if (options.DisableBuiltInNugetFeeds)
            {
                builder.Append($" --disableBuiltInNugetFeeds");
            }

            if (config.RepositoryUrl != null)
            {
                builder.Append($" --repositoryUrl \"{EscapeArgument(config.RepositoryUrl)}\"");
            }

            if (config.RepositoryCommit != null)
            {
                builder.Append($" --repositoryCommit \"{EscapeArgument(config.RepositoryCommit)}\"");
            }

            if (config.RepositoryBranch != null)
            {
                builder.Append($" --repositoryBranch \"{EscapeArgument(config.RepositoryBranch)}\"");
            }

            if (config.RepositoryType != null)
            {
                builder.Append($" --repositoryType \"{EscapeArgument(config.RepositoryType)}\"");
            }

            if (config.ProjectUrl != null)
            {
                builder.Append($" --projectUrl \"{EscapeArgument(config.ProjectUrl)}\"");
            }

            if (config.ReleaseNotes != null)
            {
                builder.Append($" --releaseNotes \"{EscapeArgument(config.ReleaseNotes)}\"");
            }

            // The credentials and connection settings of this command are forwarded as library
            // Orchestrator settings, so the child pack can reach Orchestrator with the same
            // account, tenant and folder.
            if (!string.IsNullOrEmpty(options.Username))
            {
                builder.Append($" --libraryOrchestratorUsername \"{EscapeArgument(options.Username)}\"");
            }

            if (!string.IsNullOrEmpty(options.Password))
            {
                builder.Append($" --libraryOrchestratorPassword \"{EscapeArgument(options.Password)}\"");
            }

            if (!string.IsNullOrEmpty(options.RefreshToken))
            {
                builder.Append($" --libraryOrchestratorAuthToken \"{EscapeArgument(options.RefreshToken)}\"");
            }

            if (!string.IsNullOrEmpty(options.AccountName))
            {
                builder.Append($" --libraryOrchestratorAccountName \"{EscapeArgument(options.AccountName)}\"");
            }

            if (!string.IsNullOrEmpty(options.AccountForApp))
            {
                builder.Append($" --libraryOrchestratorAccountForApp \"{EscapeArgument(options.AccountForApp)}\"");
            }

            if (!string.IsNullOrEmpty(options.ApplicationId))
            {
                builder.Append($" --libraryOrchestratorApplicationId \"{EscapeArgument(options.ApplicationId)}\"");
            }

            if (!string.IsNullOrEmpty(options.ApplicationSecret))
            {
                builder.Append($" --libraryOrchestratorApplicationSecret \"{EscapeArgument(options.ApplicationSecret)}\"");
            }

            if (!string.IsNullOrEmpty(options.ApplicationScope))
            {
                builder.Append($" --libraryOrchestratorApplicationScope \"{EscapeArgument(options.ApplicationScope)}\"");
            }

            if (!string.IsNullOrEmpty(options.OrganizationUnit))
            {
                builder.Append($" --libraryOrchestratorFolder \"{EscapeArgument(options.OrganizationUnit)}\"");
            }

            if (!string.IsNullOrEmpty(options.OrchestratorUrl))
            {
                builder.Append($" --libraryOrchestratorUrl \"{EscapeArgument(options.OrchestratorUrl)}\"");
            }

            if (!string.IsNullOrEmpty(options.OrchestratorTenant))
            {
                builder.Append($" --libraryOrchestratorTenant \"{EscapeArgument(options.OrchestratorTenant)}\"");
            }

            if (!string.IsNullOrEmpty(options.Language))
            {
                builder.Append($" --language \"{EscapeArgument(options.Language)}\"");
            }

            if (!string.IsNullOrEmpty(options.AuthorizationUrl))
            {
                builder.Append($" --libraryIdentityUrl \"{EscapeArgument(options.AuthorizationUrl)}\"");
            }

            if (options.DisableTelemetry)
            {
                builder.Append($" --disableTelemetry");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Converts a timeout in seconds: 0 returns null, which callers show as "MAX" and treat as
        /// no limit; a negative value becomes the default 7200 seconds; a positive value is used as
        /// is, so 300 gives five minutes.
        /// </summary>
        private static TimeSpan? GetTimeout(int timeout)
        {
            const int defaultTimeout = 120 * 60;

            if (timeout == 0)
            {
                return null;
            }

            if (timeout < 0)
            {
                timeout = defaultTimeout;
            }

            return TimeSpan.FromSeconds(timeout);
        }

        /// <summary>
        /// Uploads the package found in the pack folder, waits for the upload's background work,
        /// deploys it and returns the id of the matching release, or null when none matches.
        /// </summary>
        private async Task<long?> PublishTransient(
            string packagesPath,
            ParallelTestsOptions options,
            Guid correlationId,
            string testSetLogIdentifier)
        {
            // Only the top level of the folder is searched; with more than one package, the first
            // one returned is used.
            var files = Directory.GetFiles(packagesPath, @"*.nupkg");

            if (files.Length == 0)
            {
                throw new CommandException(
                    string.Format(
                        UiPath_Extensions_CommandLine_Core.Parallel_TestIntermediatePackagesNotFound,
                        testSetLogIdentifier,
                        packagesPath));
            }

            var package = await UploadTestsPackage(testSetLogIdentifier, correlationId.ToString(), files[0], options.OrchestratorUrl, options.OrchestratorTenant);
            // The deployment must not start before the background tasks tracked under this
            // correlation id are finished.
            await _uploadPackageUtilService.WaitForBackgroundTasksToBeDone(correlationId);
            var deployed = await DeployTestsPackage(testSetLogIdentifier, options, package);
            // A release qualifies when it is flagged as latest version or when its process version
            // equals the uploaded version; && binds tighter than ||, so either condition on its
            // own is enough.
            var release = deployed.FirstOrDefault(r => r.IsLatestVersion.HasValue && r.IsLatestVersion.Value || r.ProcessVersion == package.Version);
            return release?.Id;
        }
        
        /// <summary>
        /// Uploads one package file and returns its model typed as Tests. When a folder feed id
        /// exists the upload targets that feed, otherwise feedId is passed as null; only the log
        /// message differs between the two branches.
        /// </summary>
        private async Task<UploadedPackageModel> UploadTestsPackage(string testSetLogIdentifier, string correlationId, string packagePath, string orchestratorUrl, string orchestratorTenant)
        {
            var httpClient = _orchestratorConnectionData.SingleUseHttpClient;
            var apiVersion = await _orchestratorConnectionData.ApiVersion();
            var processesClient = _orchestratorTransientClientFactory.GetProcessesClient(httpClient);
            var feedId = await _orchestratorConnectionData.FeedId();
            var packageFileParameter = _packageUtilService.GetPackageFileParameter(packagePath);

            string packageName = Path.GetFileNameWithoutExtension(packagePath);
            _businessTraceSource.TraceInformation(
                UiPath_Extensions_CommandLine_Core.Parallel_PackageDeployInProgress,
                testSetLogIdentifier.WrapPii(),
                packageName.WrapPii(),
                orchestratorUrl.WrapPii(),
                orchestratorTenant.WrapPii());

            // The correlation id goes onto the single-use HTTP client so the upload request can be
            // matched with the background tasks awaited in PublishTransient.
            httpClient.AddHeader("X-Correlation-ID", correlationId);

            if (feedId.HasValue)
            {
                _businessTraceSource.TraceInformation(
                         UiPath_Extensions_CommandLine_Core.Parallel_UploadToFolderPackageFeed,
                        testSetLogIdentifier.WrapPii(),
                        packagePath.WrapPii(),
                        orchestratorUrl.WrapPii(),
                        orchestratorTenant.WrapPii(),
                        feedId.Value);
            }
            else
            {
                _businessTraceSource.TraceInformation(
                    UiPath_Extensions_CommandLine_Core.Parallel_UploadToPackageFeed,
                    testSetLogIdentifier.WrapPii(),
                    packagePath.WrapPii(),
                    orchestratorUrl.WrapPii(),
                    orchestratorTenant.WrapPii());
            }

            var uploadResponse = await processesClient.UploadPackageAsync(feedId, apiVersion, file: packageFileParameter.FileParameter);

            // Only the first entry of the upload response is used to build the returned model.
            var uploadedPackage = uploadResponse.Body.Value.FirstOrDefault();
            // The file parameter is released right after the upload, before the model is built
            // from the package path.
            await packageFileParameter.DisposeFunc();

            var res = await _packageUtilService.GetUploadedPackageModel(packagePath, uploadedPackage);
            res.Type = PackageType.Tests;
            return res;
        }

        /// <summary>
        /// Makes sure a release exists for the uploaded package and returns the releases for its
        /// process key. Releases are fetched again after CreateTestsProcess so a release created
        /// just now is part of the result.
        /// </summary>
        private async Task<IEnumerable<ReleaseDto>> DeployTestsPackage(string testSetLogIdentifier, BaseAuthenticatedOptions options, UploadedPackageModel package)
        {
            var existingReleases = await GetReleases(package.Id);
            _businessTraceSource.TraceInformation(
                UiPath_Extensions_CommandLine_Core.Parallel_PackageDeployStart,
                testSetLogIdentifier.WrapPii(),
                options.OrganizationUnit.WrapPii());

            await CreateTestsProcess(testSetLogIdentifier, package, existingReleases);

            _businessTraceSource.TraceInformation(
                UiPath_Extensions_CommandLine_Core.Parallel_PackageDeploySuccess,
                testSetLogIdentifier.WrapPii(),
                package.Id.WrapPii(),
                package.Version,
                options.OrganizationUnit.WrapPii());

            return await GetReleases(package.Id);
        }

        /// <summary>
        /// Creates a release for the package unless one of the existing releases has an entry point
        /// whose id is 0. A release without an entry point does not count, because a null id never
        /// equals 0.
        /// </summary>
        private async Task CreateTestsProcess(
            string testSetLogIdentifier,
            UploadedPackageModel package,
            IEnumerable<ReleaseDto> existingReleases)
        {
            const int defaultProcessId = 0;
            if (existingReleases.FirstOrDefault(r => r.EntryPoint?.Id == defaultProcessId) != null)
            {
                return;
            }

            _businessTraceSource.TraceInformation(
                UiPath_Extensions_CommandLine_Core.Parallel_ModernFolderWillCreateRelease,
                testSetLogIdentifier.WrapPii());
            // The package id doubles as process key and release name, and the uploaded version
            // becomes the process version.
            var release = new ReleaseDto()
            {
                ProcessKey = package.Id,
                ProcessVersion = package.Version,
                Name = package.Id,
            };

            var response = await _releasesClient.PostAsync(release);
            var createdRelease = response.Body;
            _businessTraceSource.TraceInformation(
                UiPath_Extensions_CommandLine_Core.Parallel_CreatedRelease.WrapPii(),
                testSetLogIdentifier.WrapPii(),
                createdRelease.Id,
                createdRelease.Key,
                createdRelease.Name.WrapPii());
        }

        /// <summary>
        /// Lists the releases of one process key with their entry points expanded. Single quotes in
        /// the key are doubled for the OData filter, so a'b becomes 'a''b'; a null key yields an
        /// empty quoted string.
        /// </summary>
        private async Task<IEnumerable<ReleaseDto>> GetReleases(string packageId)
        {
            var releasesResponse = await _releasesClient.GetAsync(
                top: null,
                skip: null,
                orderby: null,
                select: "Id,Name,ProcessKey,ProcessVersion,IsLatestVersion,IsProcessDeleted,EnvironmentName,EnvironmentId,EntryPoint",
                expand: "EntryPoint",
                filter: $"ProcessKey eq '{packageId?.Replace("'", "''")}'");

            return releasesResponse.Body.Value;
        }

        /// <summary>
        /// Asks Orchestrator to create a test set from the release and version and wraps the
        /// returned id in a descriptor holding the generated name, the folder and the single
        /// package. Only the release id and version are sent; the name stays in the descriptor for
        /// logs and report file names. Any failure is rethrown as CommandException with the
        /// original exception as inner exception.
        /// </summary>
        private async Task<TestUtils.TestSetDescriptor> CreateTestSet(
            BaseAuthenticatedOptions options,
            string testSetName,
            string packageName,
            string packageVersion,
            long releaseId,
            string folderName)
        {
            try
            {
                var testSetResponse = await _testAutomationClient.CreateTestSetForReleaseVersionAsync(new BuildTestSetRequestMessage { ReleaseId = releaseId, VersionNumber = packageVersion });
                long testSetId = testSetResponse.Body;
                return new TestUtils.TestSetDescriptor(
                    testSetId,
                    testSetName,
                    folderName,
                    new List<TestUtils.TestPackageDescriptor>
                    {
                        new TestUtils.TestPackageDescriptor(packageName, packageVersion)
                    });
            }
            catch (Exception ex)
            {
                throw new CommandException(
                    string.Format(UiPath_Extensions_CommandLine_Core.TestSetNotFound, testSetName, options.OrganizationUnit),
                    ex);
            }
        }

        /// <summary>
        /// Applies input arguments from a JSON file to the server-side test set. Without a usable
        /// file nothing changes. With predefined arguments on the test set, each one is updated
        /// from the file entry with the same name and type; otherwise the file's arguments replace
        /// the list. The updated test set is written back with a dedicated client, and an empty id
        /// in the response counts as failure.
        /// </summary>
        private async Task UpdateTestSetInputParameters(
            string testSetLogIdentifier,
            TestUtils.TestSetDescriptor testSetDescriptor,
            string inputParametersJsonFilePath,
            TimeSpan? timeout)
        {
            var inputArguments = await ParseInputParametersJson(testSetLogIdentifier, inputParametersJsonFilePath);
            if (inputArguments is null)
            {
                return;
            }

            // The fetch and the update share one token, so with a timeout set both calls together
            // must finish within it.
            var cts = timeout.HasValue ? new CancellationTokenSource(timeout.Value) : new CancellationTokenSource();
            var testSetResponse = await _testSetsClient.GetByIdAsync(testSetDescriptor.Id, expand: "TestCases,Packages,InputArguments", cancellationToken: cts.Token);
            var testSet = testSetResponse.Body;

            if (testSet == null)
            {
                throw new CommandException(string.Format(
                    UiPath_Extensions_CommandLine_Core.TestSetNotFound,
                    testSetDescriptor.Name,
                    testSetDescriptor.FolderName));
            }

            // Type is not required in the file here because the matching below uses the types
            // defined on the test set.
            if (testSet.InputArguments != null && testSet.InputArguments.Any())
            {
                // If the test set has predefined input parameters, we want all the input parameters
                // in the parameters input file to be defined in the test set.
                // We can ignore the type of the parameters because they will be correctly overwritten based on the test set input parameters types.
                ValidateInputParameters(testSetLogIdentifier, inputArguments, ignoreParametersType: true);

                // Overwritting the argument specified in the test set with the given arguments
                testSet.InputArguments.ToList().ForEach(argumentFromDefinition =>
                {
                    // Entries are matched by both name and type; a definition with no match in the
                    // file gets null passed as its value source.
                    TestUtils.UpdateTestSetInputArgumentDto(
                        argumentFromDefinition,
                        inputArguments
                            .FirstOrDefault(argumentWithValue =>
                                argumentWithValue.Name == argumentFromDefinition.Name &&
                                argumentWithValue.Type == argumentFromDefinition.Type));
                });
            }
            else
            {
                // If not all the inputs have a type declared, the test set requires that the input arguments have a type matching the package's.
                ValidateInputParameters(testSetLogIdentifier, inputArguments, ignoreParametersType: false);

                // The test set does not have predefined input parameters
                testSet.InputArguments = inputArguments.ToList();
            }

            // A separate client built on the workaround HTTP client is used only for this update
            // request.
            var testSetsClient = new TestSetsClient(new NSwagClientConfig(), _orchestratorConnectionData.TestSetRequiredPropertiesWorkaroundHttpClient);

            // Required for the cloud platform to accept the request
            testSet.AdditionalProperties = null;

            var result = await testSetsClient.PutAsync(testSetDescriptor.Id, testSet, cancellationToken: cts.Token);
            if (result.Body.Id is null)
            {
                throw new CommandException(string.Format(
                    UiPath_Extensions_CommandLine_Core.Parallel_TestSetParametersUpdateFailed,
                    testSetLogIdentifier.WrapPii(),
                    testSetDescriptor.Name,
                    testSetDescriptor.FolderName));
            }

            _businessTraceSource.TraceInformation(
                UiPath_Extensions_CommandLine_Core.Parallel_ParametersFilePathMessage,
                testSetLogIdentifier.WrapPii(),
                inputParametersJsonFilePath.WrapPii());
        }

        /// <summary>
        /// Throws when any argument lacks a name or a value, or, when types are required, lacks a
        /// type. An empty list passes.
        /// </summary>
        private static void ValidateInputParameters(string testSetLogIdentifier, IEnumerable<TestSetInputArgumentDto> inputArguments, bool ignoreParametersType = true)
        {
            var hasInvalidJsonFormat = inputArguments.Any(inputArgument =>
                !inputArgument.Name.HasContent() ||
                !inputArgument.Value.HasContent() || (!ignoreParametersType && !inputArgument.Type.HasContent()));
            if (hasInvalidJsonFormat)
            {
                throw new CommandException(string.Format(
                    UiPath_Extensions_CommandLine_Core.Parallel_InvalidInputParameterJsonFile,
                    testSetLogIdentifier.WrapPii()));
            }
        }

        /// <summary>
        /// Returns the parsed arguments, or null when no path is given, the file does not exist or
        /// the extension is not exactly ".json"; the last two cases are logged as errors but do not
        /// stop the run. The extension check is case-sensitive, so ".JSON" is rejected.
        /// </summary>
        private async Task<IEnumerable<TestSetInputArgumentDto>> ParseInputParametersJson(string testSetLogIdentifier, string inputParametersJsonFilePath)
        {
            if (!inputParametersJsonFilePath.HasContent())
            {
                return null;
            }

            if (!File.Exists(inputParametersJsonFilePath))
            {
                _businessTraceSource.TraceError(string.Format(UiPath_Extensions_CommandLine_Core.Parallel_ParametersJsonFilePathIsInvalidError, inputParametersJsonFilePath.WrapPii()));
            }
            else
            {
                var fileExtension = Path.GetExtension(inputParametersJsonFilePath);

                if (!fileExtension.Equals(".json"))
                {
                    _businessTraceSource.TraceError(
                        string.Format(
                            UiPath_Extensions_CommandLine_Core.Parallel_InvalidFileFormatError,
                            testSetLogIdentifier.WrapPii(),
                            Path.GetExtension(inputParametersJsonFilePath)));
                }
                else
                {
                    return await DeserializeInputParameters(testSetLogIdentifier, inputParametersJsonFilePath);
                }
            }

            return null;
        }

        [SuppressMessage("CodeQuality", "IDE0059:Unnecessary assignment of a value", Justification = "An error will be thrown by the try block if the json file is not formatted correctly")]
        private async Task<IList<TestSetInputArgumentDto>> DeserializeInputParameters(string testSetLogIdentifier, string inputParametersJsonFilePath)
        {
            try
            {
                using StreamReader reader = new(inputParametersJsonFilePath);
                var jsonString = await reader.ReadToEndAsync();
                return Newtonsoft.Json.JsonConvert.DeserializeObject<IList<TestSetInputArgumentDto>>(jsonString);
            }
            catch (Exception ex)
            {
                _businessTraceSource.TraceError(
                        string.Format(
                            UiPath_Extensions_CommandLine_Core.Parallel_InvalidInputParameterJsonFile,
                            testSetLogIdentifier.WrapPii()) + " error : " + ex.Message.WrapPii());

                throw new CommandException(
                    string.Format(
                        UiPath_Extensions_CommandLine_Core.Parallel_InvalidInputParameterJsonFile,
                        testSetLogIdentifier.WrapPii()));
            }
        }

        /// <summary>
        /// Starts the execution and polls it until its status leaves Pending and Started and no
        /// more retries apply, saving a snapshot to testResultsPath at each poll. Returns false
        /// only when the timeout token cancels the monitoring; in that case the execution is also
        /// canceled in Orchestrator. A console cancel does not cancel the token: it asks
        /// Orchestrator to cancel and stops further retries, and polling goes on until the server
        /// reports a final status, after which true is returned.
        /// </summary>
        private async Task<bool> ExecuteAndMonitorTestSet(
            TestUtils.TestSetDescriptor testSet,
            string testResultsPath,
            bool attachRobotLogs,
            int retryCount,
            TimeSpan? timeout)
        {
            var testSetLogIdentifier = $"{testSet.Packages[0].Name}_{testSet.Packages[0].Version}";
            _businessTraceSource.TraceInformation(
                UiPath_Extensions_CommandLine_Core.Parallel_TestSetExecutionStarting,
                testSetLogIdentifier.WrapPii(),
                testSet.Name.WrapPii());

            // Starting the execution makes later failures count as a started run, so the caller
            // may still build a partial report.
            var response = await _testAutomationClient.StartTestSetExecutionAsync(testSet.Id, null, ExecutionTriggerType.ExternalTool);
            var executionId = response.Body;

            _businessTraceSource.TraceInformation(
                UiPath_Extensions_CommandLine_Core.Parallel_TestSetExecutionStarted,
                testSetLogIdentifier.WrapPii(),
                testSet.Name.WrapPii(),
                executionId);

            // The timeout covers the whole monitoring period, retries and delays included, not
            // each single request.
            var cts = timeout.HasValue ? new CancellationTokenSource(timeout.Value) : new CancellationTokenSource();
            var cancellationRequestedFromConsole = false;
            // Subscribed before polling starts and removed in the finally block, so the handler
            // lives exactly as long as this execution is being monitored.
            _console.CancellationRequested += CancelExecutionFromConsole;

            async Task WaitForPollInterval() => await TestUtils.DelayExecution(TestResultsPollIntervalSeconds, cts.Token);

            try
            {
                IEnumerable<TestCaseDto> testCases = await GetTestCasesAsync(testSet, cts.Token);
                // Test case definitions are keyed by id to look up names and package identifiers
                // while building the report; ids are expected to be present and unique.
                var testCaseDefinitions = testCases.ToDictionary(t => t.Id!.Value);
                var initialRetries = retryCount;

                bool isExecuting;

                // repeat for each interval while the execution is in Pending or Started status or test cases are retried
                do
                {
                    var currentExecution = await GetTestSetExecutionAsync(executionId, cts.Token);
                    // A null execution counts as not executing.
                    isExecuting = currentExecution?.Status is TestSetExecutionStatus.Pending or TestSetExecutionStatus.Started;

                    PrintExecutionProgress(testSetLogIdentifier, currentExecution);

                    // Collected before saving so that the retry decision below is based on this
                    // poll's statuses.
                    List<TestCaseExecutionDto> failedOrCanceledTestCases = currentExecution.TestCaseExecutions
                        .Where(x => x.Status is TestCaseExecutionStatus.Failed or TestCaseExecutionStatus.Canceled).ToList();

                    // Save every poll result to temporary file. Writing the reporting of the UIPath native format seemed to do the job
                    await SaveExecution(currentExecution, testSet, testCaseDefinitions, testResultsPath, attachRobotLogs, timeout);

                    if (isExecuting)
                    {
                        // wait polling interval
                        await WaitForPollInterval();
                    }
                    else if (retryCount != 0 && failedOrCanceledTestCases.Count != 0 && !cancellationRequestedFromConsole)
                    {
                        // Before terminating the retry mechanism, re-execute failed or canceled test cases
                        _businessTraceSource.TraceInformation(
                            UiPath_Extensions_CommandLine_Core.Parallel_TestSetRetry,
                            testSetLogIdentifier.WrapPii(),
                            initialRetries - retryCount + 1,
                            failedOrCanceledTestCases.Count);

                        var testsToRetry = failedOrCanceledTestCases.Select(t => new TestCaseExecutionArgumentsDto { TestCaseExecutionId = t.Id.Value }).ToList();

                        // The re-execution request is repeated through TestUtils with the poll
                        // interval wait between attempts.
                        var reexecutionResult = await TestUtils.ReexecuteTestCasesWithResilientStrategy(
                            async () => await _testAutomationClient.ReexecuteTestCasesAsync(
                                new ReexecuteTestCasesOptionsDto { TestCaseExecutions = testsToRetry },
                                cancellationToken: cts.Token),
                            WaitForPollInterval);
                        var reexecutedTests = reexecutionResult.Body;

                        // The loop continues only when Orchestrator actually re-executed
                        // something; otherwise it ends after this poll.
                        if (reexecutedTests.Any())
                        {
                            isExecuting = true;
                        }

                        // Decremented once per re-execution request, whether or not any test case
                        // was re-executed.
                        retryCount--;
                    }
                }
                while (isExecuting);

                _businessTraceSource.TraceInformation(
                    UiPath_Extensions_CommandLine_Core.Parallel_TestSetExecutionFinished, testSetLogIdentifier.WrapPii(), testSet.Name.WrapPii());
            }
            catch (OperationCanceledException)
            {
                // Reached when the timeout token fires during a poll, a delay or a re-execution
                // request.
                await this.PrintTestSetExecutionCanceled(testSetLogIdentifier, executionId, testSet.Name, timeout);
                await CancelExecutionInOrchestrator();

                return false;
            }
            finally
            {
                _console.CancellationRequested -= CancelExecutionFromConsole;
            }

            return true;

            // Errors are swallowed so a failed cancel never replaces the timeout or console cancel
            // that triggered it.
            async Task CancelExecutionInOrchestrator()
            {
                try
                {
                    await _testAutomationClient.CancelTestSetExecutionAsync(executionId);
                }
                catch (Exception)
                {
                    // Catch and ignore any exceptions thrown when attempting to cancel the execution.
                    // Exceptions may occur due to permission issues, connectivity problems, or the execution being
                    // already terminated.
                }
            }

            // Runs on the console's event, outside the polling loop, and blocks for at most 30
            // seconds while the cancel request is sent.
            void CancelExecutionFromConsole(object sender, EventArgs e)
            {
                // The flag is kept per test set execution, so each parallel test set sends its
                // own cancel call once.
                if (cancellationRequestedFromConsole)
                {
                    return;
                }

                cancellationRequestedFromConsole = true;
                _businessTraceSource.TraceError(
                    string.Format(
                        UiPath_Extensions_CommandLine_Core.Parallel_TestSetExecutionCanceledFromConsole,
                        testSetLogIdentifier.WrapPii(),
                        testSet.Name,
                        executionId));

                CancelExecutionInOrchestrator().Wait(TimeSpan.FromSeconds(30));
            }
        }
        
        /// <summary>
        /// Loads the test set with its test cases and their definitions expanded, selecting only
        /// the fields needed for report names and package identifiers. A test set without test
        /// cases in the response stops the run with a CommandException.
        /// </summary>
        private async Task<IEnumerable<TestCaseDto>> GetTestCasesAsync(TestUtils.TestSetDescriptor testSet, CancellationToken cancellationToken)
        {
            var response = await _testSetsClient.GetByIdAsync(testSet.Id, select: "TestCases,Name", expand: "TestCases($expand=Definition;$select=Id,Definition,DefinitionId,ReleaseId,VersionNumber),Packages", cancellationToken: cancellationToken);
            var testSetResponse = response.Body;

            if (testSetResponse?.TestCases == null)
            {
                throw new CommandException(
                    string.Format(UiPath_Extensions_CommandLine_Core.NoTestCasesFoundError, testSet.Name, testSet.Id));
            }

            return testSetResponse.TestCases;
        }

        /// <summary>
        /// Fetches the execution with its test case executions and their assertions, which the
        /// progress message and the report snapshot need. The execution id must not be null.
        /// </summary>
        private async Task<TestSetExecutionDto> GetTestSetExecutionAsync(long? executionId, CancellationToken cancellationToken)
        {
            var response = await _testSetExecutionsClient.GetByIdAsync(executionId!.Value, expand: "TestCaseExecutions($expand=TestCaseAssertions)", cancellationToken: cancellationToken);
            return response.Body;
        }

        /// <summary>
        /// Logs successful, failed-or-canceled and total test case counts for the current poll,
        /// followed by the poll interval.
        /// </summary>
        private void PrintExecutionProgress(string testSetLogIdentifier, TestSetExecutionDto execution)
        {
            var totalCount = execution.TestCaseExecutions.Count;
            var completedCount = execution.TestCaseExecutions.Count(testCaseExecution =>
                testCaseExecution.Status is TestCaseExecutionStatus.Failed or TestCaseExecutionStatus.Canceled);
            var successfulCount = execution.TestCaseExecutions.Count(testCaseExecution =>
                testCaseExecution.Status is TestCaseExecutionStatus.Successful);

            _businessTraceSource.TraceInformation(
                UiPath_Extensions_CommandLine_Core.Parallel_TestSetExecutionInProgress,
                testSetLogIdentifier.WrapPii(),
                successfulCount,
                completedCount,
                totalCount,
                TestResultsPollIntervalSeconds);
        }

        /// <summary>
        /// Logs the canceled execution with its id, test set name and timeout in seconds, or "MAX"
        /// when no timeout was set.
        /// </summary>
        private async Task PrintTestSetExecutionCanceled(string testSetLogIdentifier, long? executionId, string testSetName, TimeSpan? timeout)
        {
            _businessTraceSource.TraceError(
                string.Format(
                    UiPath_Extensions_CommandLine_Core.Parallel_TestSetExecutionCanceled,
                    testSetLogIdentifier.WrapPii(),
                    executionId,
                    testSetName.WrapPii(),
                    !timeout.HasValue ? "MAX" : timeout.Value.TotalSeconds.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Builds the report for the current poll and writes it to testResultsPath, the file later
        /// read by GetTestSetSuccessStatusAndPublishReport and checked for existence by
        /// HandleFailure.
        /// </summary>
        private async Task SaveExecution(
            TestSetExecutionDto currentExecution,
            TestUtils.TestSetDescriptor testSetDescriptor,
            Dictionary<long, TestCaseDto> testCaseDefinitions,
            string testResultsPath,
            bool attachRobotLogs,
            TimeSpan? timeout)
        {
            List<Task<UiPathTestReport.TestCaseRun>> testCases = GetTestCases(currentExecution, testCaseDefinitions, attachRobotLogs, timeout);

            // Duration in milliseconds between start and end, or 0 while either is missing, as for
            // a still running execution.
            var executionDuration = currentExecution is not null && currentExecution.EndTime is not null && currentExecution.StartTime is not null
                ? (currentExecution.EndTime - currentExecution.StartTime)!.Value.TotalMilliseconds
                : 0;
            var testSetRun = await TestUtils.GetTestSetRun(currentExecution!, testSetDescriptor, testCases, executionDuration);
            TestUtils.WriteTestReportToFile(testResultsPath, new UiPathTestReport(testSetRun));
        }

        /// <summary>
        /// Maps each test case execution to a task producing a report entry; the tasks are not
        /// awaited here but handed to TestUtils.GetTestSetRun. When robot logs are requested each
        /// task also fetches the logs of its job.
        /// </summary>
        private List<Task<UiPathTestReport.TestCaseRun>> GetTestCases(TestSetExecutionDto currentExecution, Dictionary<long, TestCaseDto> testCaseDefinitions, bool attachRobotLogs, TimeSpan? timeout)
        {
            return currentExecution.TestCaseExecutions
                .Select(async testCaseExecution =>
                {
                    // The test case id is the fallback name, replaced by the definition name when
                    // one is found and not empty.
                    var name = testCaseExecution.TestCaseId!.Value.ToString();

                    if (testCaseDefinitions.TryGetValue(testCaseExecution.TestCaseId!.Value, out var testCaseDefinition))
                    {
                        if (!string.IsNullOrEmpty(testCaseDefinition.Definition?.Name))
                        {
                            name = testCaseDefinition.Definition.Name;
                        }
                    }

                    var duration = testCaseExecution is not null && testCaseExecution.EndTime is not null && testCaseExecution.StartTime is not null
                    ? (testCaseExecution.EndTime - testCaseExecution.StartTime)!.Value.TotalMilliseconds
                    : 0;

                    var testCase = new UiPathTestReport.TestCaseRun
                    {
                        Id = testCaseExecution.Id ?? -1,
                        TestCaseId = testCaseExecution.TestCaseId ?? -1,
                        Name = name,
                        Status = (testCaseExecution.Status ?? TestCaseExecutionStatus.None).ToString(),
                        JobId = testCaseExecution.JobId == null ? "0" : testCaseExecution.JobId.Value.ToString(),
                        Assertions = testCaseExecution.TestCaseAssertions?.Select(a => new UiPathTestReport.TestCaseAssertion { Message = a.Message, Succeeded = a.Succeeded.GetValueOrDefault() })
                                .ToList() ?? new List<UiPathTestReport.TestCaseAssertion>(),
                        PackageIdentifier = testCaseDefinition?.Definition?.PackageIdentifier ?? string.Empty,
                        StartTime = testCaseExecution.StartTime?.DateTime ?? DateTime.UtcNow,
                        DurationMs = duration,
                        DataVariationIdentifier = testCaseExecution.DataVariationIdentifier,
                        EntryPointPath = testCaseExecution.EntryPointPath,
                        VersionNumber = testCaseExecution.VersionNumber,
                        InputArguments = testCaseExecution.InputArguments,
                        OutputArguments = testCaseExecution.OutputArguments,
                        RobotLogs = attachRobotLogs ? await GetRobotLogs(testCaseExecution, timeout) : null
                    };

                    return testCase;
                }).ToList();
        }

        /// <summary>
        /// Waits 1.5 seconds before querying, then returns the robot logs whose job key matches the
        /// execution's job. The timeout, when given, applies to both the wait and the request.
        /// </summary>
        private async Task<IEnumerable<LogDto>> GetRobotLogs(TestCaseExecutionDto testCaseExecution, TimeSpan? timeout)
        {
            var cts = timeout.HasValue ? new CancellationTokenSource(timeout.Value) : new CancellationTokenSource();
            await Task.Delay(TimeSpan.FromSeconds(1.5), cts.Token);
            return _robotLogsClient.GetAsync(filter: $"JobKey eq {testCaseExecution.JobKey}", cancellationToken: cts.Token).Result.Body.Value;
        }

        /// <summary>
        /// Reads the last saved snapshot, writes the report named after the test set into the
        /// resolved output directory and returns whether the run succeeded according to TestUtils.
        /// JUnit reports are converted from the deserialized report; native reports are copied byte
        /// for byte, replacing any existing file. Other types throw CommandException.
        /// </summary>
        private async Task<bool> GetTestSetSuccessStatusAndPublishReport(
            ParallelTestsOptions options,
            string reportDestinationDirectory,
            string tempTestResultsPath,
            ConversionType type,
            TestUtils.TestSetDescriptor testSetDescriptor)
        {
            var testSetLogIdentifier = $"{testSetDescriptor.Packages[0].Name}_{testSetDescriptor.Packages[0].Version}";
            var testOutputFileName = TestUtils.GetTestReportFileName(options.TestReportType, testSetDescriptor.Name);
            string outFilePath;

            var testOutputDirectory = await this.GetTestReportDirectoryAsync(testSetLogIdentifier, reportDestinationDirectory);

            // The snapshot is always in the native format, whatever report type is requested.
            var json = await File.ReadAllTextAsync(tempTestResultsPath);
            var reportRoot = Newtonsoft.Json.JsonConvert.DeserializeObject<UiPathTestReport>(json);

            outFilePath = Path.Combine(testOutputDirectory, testOutputFileName);

            switch (type)
            {
                case ConversionType.Junit:
                    _businessTraceSource.TraceInformation(
                        UiPath_Extensions_CommandLine_Core.Parallel_TestResultsWrite, testSetLogIdentifier, options.TestReportType, outFilePath.WrapPii());

                    await TestUtils.ConvertToJUnitReport(reportRoot, outFilePath, options, _orchestratorConnectionData);
                    return TestUtils.GetReportExecutionSuccess(reportRoot);

                case ConversionType.Uipath:
                    _businessTraceSource.TraceInformation(
                        UiPath_Extensions_CommandLine_Core.Parallel_TestResultsWrite, testSetLogIdentifier, options.TestReportType, outFilePath.WrapPii());

                    File.Copy(tempTestResultsPath, outFilePath, overwrite: true);
                    return TestUtils.GetReportExecutionSuccess(reportRoot);

                default:
                    throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.TestTypeUnsupported, type));
            }
        }

        /// <summary>
        /// Resolves where reports go. An empty value means the current directory. A path that does
        /// not exist is taken as a directory when it has no extension ("out/reports") and as a file
        /// otherwise, in which case its parent is created ("out/report.xml" gives "out"). An
        /// existing directory is used as is; an existing file logs that it will be overwritten and
        /// its parent is used. Any error becomes a CommandException carrying the original
        /// exception.
        /// </summary>
        private async Task<string> GetTestReportDirectoryAsync(string testSetLogIdentifier, string testReportDirectory)
        {
            string outputDirectory = null;
            try
            {
                if (testReportDirectory.HasContent())
                {
                    bool directoryExists = Directory.Exists(testReportDirectory);
                    bool isFile = File.Exists(testReportDirectory);

                    if (!directoryExists && !isFile)
                    {
                        if (Path.GetExtension(testReportDirectory) == string.Empty)
                        {
                            outputDirectory = testReportDirectory;
                            Directory.CreateDirectory(outputDirectory);
                        }
                        else
                        {
                            outputDirectory = Path.GetDirectoryName(testReportDirectory);
                            Directory.CreateDirectory(outputDirectory);
                        }
                    }
                    else if (directoryExists)
                    {
                        outputDirectory = testReportDirectory;
                    }
                    else
                    {
                        _businessTraceSource.TraceInformation(UiPath_Extensions_CommandLine_Core.Parallel_TestOutputPathOverwritten, testSetLogIdentifier.WrapPii(), testReportDirectory.WrapPii());

                        outputDirectory = Path.GetDirectoryName(testReportDirectory);
                    }
                }
                else
                {
                    outputDirectory = Directory.GetCurrentDirectory();
                }
            }
            catch (Exception e)
            {
                throw new CommandException(
                    string.Format(
                        UiPath_Extensions_CommandLine_Core.Parallel_TestInvalidOutputPath,
                        testSetLogIdentifier.WrapPii(),
                        string.IsNullOrEmpty(testReportDirectory) ? testReportDirectory : outputDirectory,
                        Environment.UserName),
                    e);
            }

            return outputDirectory;
        }
        #endregion
    }
}
