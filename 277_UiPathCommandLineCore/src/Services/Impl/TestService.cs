/*
 * Runs an Orchestrator test set from the command line and turns its outcome into a report file and
 * an exit code. Run either looks up an existing test set by name or packs the local project,
 * uploads and deploys it as a test package and creates a test set for the new release. It then
 * optionally overwrites the set's input arguments from a JSON file and starts the execution.
 * ExecuteTestSet polls the execution, rewrites a UiPath-format JSON report to a temporary file on
 * each poll and re-executes failed or cancelled test cases while retries remain; a timeout or
 * console cancel request stops it. BuildReport copies or converts that temporary report to the
 * destination, and the exit code is 0 only when every test set execution in it is Successful.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using TelemetryClient.Util;
using UiPath.CommandLine.Core.Arguments;
using UiPath.CommandLine.Core.Arguments.Test;
using UiPath.CommandLine.Core.Clients;
using UiPath.CommandLine.Core.Exceptions;
using UiPath.CommandLine.Core.Extensions;
using UiPath.CommandLine.Core.IdentityHandlers.Utils;
using UiPath.CommandLine.Core.Properties;
using UiPath.CommandLine.Core.Telemetry;
using UiPath.CommandLine.Core.Telemetry.Data.Operation;
using UiPath.CommandLine.Core.TraceSources;
using UiPath.CommandLine.Core.Utils;
using UiPath.CommandLine.Core.Utils.Contracts;
using UiPath.Orchestrator.Web.ClientV3;
using UiPath.Project;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Plugin.Workflow.Contracts.Publish;
using PackageType = UiPath.CommandLine.Core.Models.PackageType;
using UiPath.CommandLine.Core.Models;
using UiPath.CommandLine.Core.Models.Reporting;

namespace UiPath.CommandLine.Core.Services.Impl
{
    /// <summary>
    /// Supports commands for executing tests
    /// </summary>
    public class TestService : ServiceBase<RunTestsOptions>
    {
        private readonly IPackService _packService;
        private readonly IDeployService _deployService;
        private readonly ITestSetsClient _testSetsClient;
        private readonly IPackageFeedsClient _packageFeedsClient;
        private readonly ITestAutomationClient _testAutomationClient;
        private readonly ITestSetExecutionsClient _testSetExecutionsClient;
        private readonly IRobotLogsClient _robotLogsClient;
        /// <summary>
        /// Supplies the folder id for JUnit links, the destination type that decides classic or
        /// modern deployment, and the separate HttpClient used to PUT updated test sets.
        /// </summary>
        private readonly IOrchestratorConnectionData _orchestratorConnectionData;
        private readonly IConsole _console;
        private readonly IPackageUtilService _packageUtilService;
        /// <summary>
        /// Used only to wait until the background tasks of an upload, keyed by its correlation id,
        /// are done before the package is deployed.
        /// </summary>
        private readonly IUploadPackageUtilService _uploadPackageUtilService;
        private readonly BusinessTraceSource _businessTraceSource;
        /// <summary>
        /// Seconds between polls of the execution; the same value is the pause after each failed
        /// reexecute attempt and is shown in progress messages. Defaults to 20.
        /// </summary>
        private readonly int _testResultsPollIntervalSeconds;
        /// <summary>
        /// Set by the console cancel handler on its first call; later calls then return at once,
        /// and the retry branch of the polling loop checks it so no retry starts after a user
        /// cancel.
        /// </summary>
        private bool _cancellationRequestedFromConsole;

        /// <summary>
        /// Initializes a new instance of the <see cref="TestService"/> class.
        /// </summary>
        /// <param name="packService">Handles architect local tasks</param>
        /// <param name="deployService">Deploys packages to orchestrator</param>
        /// <param name="testSetsClient">Controls test sets clients</param>
        /// <param name="packageFeedsClient">Controls feeds</param>
        /// <param name="testAutomationClient">Controls test automation clients</param>
        /// <param name="testSetExecutionsClient">Controls test sets executions</param>
        /// <param name="robotLogsClient">Robot log client</param>
        /// <param name="orchestratorConnectionData">Orchestrator connection data to retrieve folder id by name</param>
        /// <param name="console">Console for registering to CancellationRequested event</param>
        /// <param name="packageUtilService">Used for getting the name of the package.</param>
        /// <param name="uploadPackageUtilService">Handles upload of packages</param>
        /// <param name="businessTraceSource">BusinessTraceSource</param>
        /// <param name="testResultsPollIntervalSeconds">Rate of polling for test results</param>
        public TestService(
            IPackService packService,
            IDeployService deployService,
            ITestSetsClient testSetsClient,
            IPackageFeedsClient packageFeedsClient,
            ITestAutomationClient testAutomationClient,
            ITestSetExecutionsClient testSetExecutionsClient,
            IRobotLogsClient robotLogsClient,
            IOrchestratorConnectionData orchestratorConnectionData,
            IConsole console,
            IPackageUtilService packageUtilService,
            IUploadPackageUtilService uploadPackageUtilService,
            BusinessTraceSource businessTraceSource,
            int testResultsPollIntervalSeconds = 20)
        {
            _packService = packService;
            _deployService = deployService;
            _testSetsClient = testSetsClient;
            _packageFeedsClient = packageFeedsClient;
            _testAutomationClient = testAutomationClient;
            _testSetExecutionsClient = testSetExecutionsClient;
            _robotLogsClient = robotLogsClient;
            _orchestratorConnectionData = orchestratorConnectionData;
            _testResultsPollIntervalSeconds = testResultsPollIntervalSeconds;
            _console = console;
            _packageUtilService = packageUtilService;
            _uploadPackageUtilService = uploadPackageUtilService;
            _businessTraceSource = businessTraceSource;
        }

        /// <summary>
        /// Overrides the default way to retrieve the <see cref="TelemetryData"/> object
        /// Since test operation has <see cref="RunTestsOptions"/> as options object,
        /// it is used to initialize the additional properties for <see cref="TestOperationData.AdditionalProperties"/>
        /// </summary>
        /// <param name="options"><see cref="RunTestsOptions"/></param>
        /// <returns>A valid <see cref="TelemetryData"/> with the proper operation object for tests</returns>
        protected override Telemetry.Data.ITelemetryData GetTelemetryData(RunTestsOptions options)
        {
            // Records only whether a test set name and project path were given, and passes the
            // parameters file path, folder and report destination through HashOut instead of
            // storing them as given.
            var telemetryData = new TestOperationData($"Cli.{GetType().Name}")
            {
                TestSetIsSet = options.TestSet.HasContent(),
                ProjectPathIsSet = options.ProjectPath.HasContent(),
                InputParamsHash = options.ParametersFilePath.HashOut(),
                OrchestratorFolderHash = options.OrganizationUnit.HashOut(),
                TestReportDestinationHash = options.TestReportDestination.HashOut(),
                Timeout = options.Timeout,
            };
            telemetryData.PopulateOperationData(options);
            telemetryData.PopulateOrchestratorData(options);
            return telemetryData;
        }

        /// <inheritdoc />
        protected override async Task<int> Run(RunTestsOptions options)
        {
            // Random file name in the temp directory; ExecuteTestSet overwrites this file with the
            // latest report on each poll and BuildReport reads it back as the source for the final
            // report.
            var tempTestResultsPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Null means no time limit; see GetTimeout for how 0 and negative values map.
            var timeout = GetTimeout(options.Timeout);

            // Shared by the upload and the wait for its background tasks in the transient path, so
            // both refer to the same upload.
            var correlationId = Guid.NewGuid();
            // An empty report type falls back to "uipath", which GetReportFileExtension later
            // matches case-insensitively to ".json".
            options.TestReportType = options.TestReportType.HasContent() ? options.TestReportType : "uipath";
            var type = await ReportUtil.GetType(options.TestReportType);

            // An unsupported report type ends the run with exit code 1 before any packing,
            // deployment or execution happens.
            if (type == ConversionType.BadType)
            {
                _businessTraceSource.TraceError(string.Format(UiPath_Extensions_CommandLine_Core.TestTypeUnsupported, type));
                return 1;
            }

            TestSetDescriptor testSetDescriptor;

            // Without a test set name the local project at ProjectPath is packed, deployed and
            // wrapped in a new test set; with a name the newest set of that name is used.
            if (!options.TestSet.HasContent())
            {
                testSetDescriptor = await CreateTransientTestSet(options, correlationId);
            }
            else
            {
                testSetDescriptor = await GetTestSet(options);
            }

            _businessTraceSource.TraceInformation(
                UiPath_Extensions_CommandLine_Core.TestSetStarted,
                options.TestSet.WrapPii(),
                options.OrchestratorUrl.WrapPii(),
                options.OrchestratorTenant.WrapPii(),
                timeout.HasValue ? timeout.Value.TotalSeconds.ToString() : "MAX");

            // Input arguments are written to the test set before the execution starts, so the run
            // picks up the values from the parameters file.
            await UpdateTestSetInputParameters(testSetDescriptor, options.ParametersFilePath, timeout);

            // A false result means the execution was cancelled by timeout or token; the run then
            // returns 1 and no report is written to the destination.
            if (!await ExecuteTestSet(
                testSetDescriptor,
                tempTestResultsPath,
                options.AttachRobotLogs,
                options.RetryCount,
                timeout))
            {
                return 1;
            }

            // Only reached after polling ended normally; the exit code comes from the statuses in
            // the saved report.
            return await BuildReport(options, tempTestResultsPath, type, testSetDescriptor);
        }

        /// <summary>
        /// Does nothing when the parameters file yields no arguments. Otherwise it fetches the set
        /// with its arguments, merges or replaces them and PUTs the whole set back, failing with
        /// CommandException if the set is missing or the PUT returns no id.
        /// </summary>
        private async Task UpdateTestSetInputParameters(TestSetDescriptor testSetDescriptor, string inputParametersJsonFilePath, TimeSpan? timeout)
        {
            IEnumerable<TestSetInputArgumentDto> inputArguments = await ParseInputParametersJson(inputParametersJsonFilePath);
            if (inputArguments != null)
            {
                // One token source limits both the GET and the PUT, so with a timeout both calls
                // together must finish within it.
                CancellationTokenSource cts = timeout.HasValue ? new CancellationTokenSource(timeout.Value) : new CancellationTokenSource();
                TestSetDto testSetDto = (await _testSetsClient.GetByIdAsync(testSetDescriptor.Id, null, null, "TestCases,Packages,InputArguments", cts.Token)).Body;
                if (testSetDto == null)
                {
                    throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.TestSetNotFound, testSetDescriptor.Name, testSetDescriptor.FolderName));
                }

                // When the set already defines arguments, only their values are replaced and types
                // from the file are not required; otherwise the file's list becomes the definition
                // and each entry needs a type.
                if (testSetDto.InputArguments != null && testSetDto.InputArguments.Any())
                {
                    ValidateInputParameters(inputArguments);
                    // Each defined argument takes the value of the first file entry with the same
                    // name and type. Example: definitions A:String and B:Int32 with file entries
                    // A:String="x" and C:String="y" give A="x", leave B unchanged and ignore C.
                    testSetDto.InputArguments.ToList().ForEach(argumentFromDefinition => UpdateTestSetInputArgumentDto(argumentFromDefinition, inputArguments.FirstOrDefault(argumentWithValue => argumentWithValue.Name == argumentFromDefinition.Name && argumentWithValue.Type == argumentFromDefinition.Type)));
                }
                else
                {
                    ValidateInputParameters(inputArguments, false);
                    testSetDto.InputArguments = inputArguments.ToList();
                }

                // The PUT goes through a new client built on the connection data's dedicated
                // HttpClient, while the preceding GET used the injected client.
                TestSetsClient testSetsClient = new TestSetsClient(new NSwagClientConfig(), _orchestratorConnectionData.TestSetRequiredPropertiesWorkaroundHttpClient);
                // Clears whatever extra properties the GET response put there, so they are not
                // sent back in the PUT body.
                testSetDto.AdditionalProperties = null;
                if (!(await testSetsClient.PutAsync(testSetDescriptor.Id, testSetDto, null, cts.Token)).Body.Id.HasValue)
                {
                    throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.TestSetUpdationFailed, testSetDescriptor.Name, testSetDescriptor.FolderName));
                }

                _businessTraceSource.TraceInformation(UiPath_Extensions_CommandLine_Core.ParametersFilePathMessage, inputParametersJsonFilePath.WrapPii());
            }
        }

        /// <summary>
        /// A definition with no matching file entry keeps its current value, since nothing is
        /// copied when either side is null.
        /// </summary>
        private static void UpdateTestSetInputArgumentDto(TestSetInputArgumentDto argumentFromDefinition, TestSetInputArgumentDto? argumentWithValue)
        {
            if (argumentWithValue != null && argumentFromDefinition != null)
            {
                argumentFromDefinition.Value = argumentWithValue.Value;
            }
        }

        /// <summary>
        /// Returns null, and so skips the update, when no path is given, the file is missing or its
        /// extension is not exactly ".json" (ordinal comparison, so ".JSON" is rejected); the last
        /// two cases only trace an error. A read or JSON error is traced and rethrown as
        /// CommandException.
        /// </summary>
        private async Task<IEnumerable<TestSetInputArgumentDto>> ParseInputParametersJson(string inputParametersJsonFilePath)
        {
            if (inputParametersJsonFilePath.HasContent())
            {
                if (!File.Exists(inputParametersJsonFilePath))
                {
                    _businessTraceSource.TraceError(string.Format(
                        UiPath_Extensions_CommandLine_Core.ParametersJsonFilePathIsInvalidError,
                        inputParametersJsonFilePath.WrapPii()));
                }
                else if (!Path.GetExtension(inputParametersJsonFilePath).Equals(".json"))
                {
                    _businessTraceSource.TraceError(string.Format(
                        UiPath_Extensions_CommandLine_Core.InvalidFileFormatError,
                        Path.GetExtension(inputParametersJsonFilePath)));
                }
                else
                {
                    try
                    {
                        using (StreamReader sr = new StreamReader(inputParametersJsonFilePath))
                        {
                            var contents = await sr.ReadToEndAsync();
                            // JSON must be an array of argument objects; a file holding just null
                            // also deserializes to null and is treated like no file.
                            return JsonConvert.DeserializeObject<IList<TestSetInputArgumentDto>>(contents);
                        }
                    }
                    catch (Exception ex)
                    {
                        _businessTraceSource.TraceError(UiPath_Extensions_CommandLine_Core.InvalidInputParameterJsonFile + " error : " + ex.Message.WrapPii());
                        throw new CommandException(UiPath_Extensions_CommandLine_Core.InvalidInputParameterJsonFile);
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Every argument needs a name and a value, and also a type when ignoreParametersType is
        /// false; one bad entry rejects the whole file. An empty list passes.
        /// </summary>
        private static void ValidateInputParameters(IEnumerable<TestSetInputArgumentDto> inputArguments, bool ignoreParametersType = true)
        {
            if (inputArguments.Any(inputArgument => !inputArgument.Name.HasContent() || !inputArgument.Value.HasContent() || (!ignoreParametersType && !inputArgument.Type.HasContent())))
            {
                throw new CommandException(UiPath_Extensions_CommandLine_Core.InvalidInputParameterJsonFile);
            }
        }

        /// <summary>
        /// Works out the output file name and directory, then either copies the temporary UiPath
        /// JSON unchanged or converts it to JUnit XML at that path, overwriting an existing file.
        /// </summary>
        private async Task<int> BuildReport(RunTestsOptions options, string tempTestResultsPath, ConversionType type, TestSetDescriptor testSetDescriptor)
        {
            // The file name is decided before GetTestOutputDirectoryAsync may create directories,
            // so the checks there see the destination as the user gave it.
            var testOutputFileName = GetTestOutputFileName(options, testSetDescriptor);
            var testReportDirectory = await GetTestOutputDirectoryAsync(options);
            var reportRoot = JsonConvert.DeserializeObject<UiPathTestReport>(File.ReadAllText(tempTestResultsPath));
            string testResultsFilePath = Path.Combine(testReportDirectory, testOutputFileName);

            switch (type)
            {
                case ConversionType.Uipath:
                    _businessTraceSource.TraceInformation(UiPath_Extensions_CommandLine_Core.TestResultsWrite, options.TestReportType, testResultsFilePath.WrapPii());
                    File.Copy(tempTestResultsPath, testResultsFilePath, true);
                    return GetReportExecutionResult(reportRoot);
                case ConversionType.Junit:
                    _businessTraceSource.TraceInformation(UiPath_Extensions_CommandLine_Core.TestResultsWrite, options.TestReportType, testResultsFilePath.WrapPii());
                    await ConvertToJUnitReport(reportRoot, testResultsFilePath, options);
                    return GetReportExecutionResult(reportRoot);
                default:
                    throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.TestTypeUnsupported, type));
            }
        }

        /// <summary>
        /// Maps TestReportDestination to a directory: empty uses the current directory, an existing
        /// directory is used as is, an existing file means its parent (with a message that it will
        /// be overwritten). A path that does not exist is created as a directory when it has no
        /// extension, otherwise its parent is created.
        /// </summary>
        private async Task<string> GetTestOutputDirectoryAsync(RunTestsOptions o)
        {
            string getTestOutputDirectory = null;

            try
            {
                if (o.TestReportDestination.HasContent())
                {
                    var isDirectory = Directory.Exists(o.TestReportDestination);
                    var isFile = File.Exists(o.TestReportDestination);

                    if (!isDirectory && !isFile)
                    {
                        // Example: a missing "out/results" is created and used as the directory,
                        // while a missing "out/report.xml" creates "out" and leaves the name to
                        // GetTestOutputFileName.
                        if (Path.GetExtension(o.TestReportDestination) == string.Empty)
                        {
                            getTestOutputDirectory = o.TestReportDestination;
                            Directory.CreateDirectory(getTestOutputDirectory);
                        }
                        else
                        {
                            getTestOutputDirectory = Path.GetDirectoryName(o.TestReportDestination);
                            Directory.CreateDirectory(getTestOutputDirectory);
                        }
                    }
                    else if (isDirectory)
                    {
                        getTestOutputDirectory = o.TestReportDestination;
                    }
                    else
                    {
                        _businessTraceSource.TraceInformation(string.Format(UiPath_Extensions_CommandLine_Core.TestOutputPathOverwritten, o.TestReportDestination.WrapPii()));
                        getTestOutputDirectory = Path.GetDirectoryName(o.TestReportDestination);
                    }
                }
                else
                {
                    getTestOutputDirectory = Directory.GetCurrentDirectory();
                }
            }
            catch (Exception e)
            {
                // Any file system failure while resolving or creating the directory surfaces as
                // CommandException with the original exception as inner exception.
                throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.TestInvalidOutputPath, string.IsNullOrEmpty(o.TestReportDestination) ? o.TestReportDestination : getTestOutputDirectory, Environment.UserName), e);
            }

            return getTestOutputDirectory;
        }

        /// <summary>
        /// When a destination is given and it is treated as a file, its last path segment becomes
        /// the file name. When it is treated as a directory, the default report name is used
        /// inside it.
        /// </summary>
        private static string GetTestOutputFileName(RunTestsOptions options, TestSetDescriptor testSetDescriptor)
        {
            string filename = ReportUtil.BuildDefaultReportName(testSetDescriptor.Name);
            string extension = GetReportFileExtension(options.TestReportType);

            var destination = options.TestReportDestination;
            // Same rule as GetTestOutputDirectoryAsync: an existing file, or a missing path with
            // an extension, counts as a file. Example: "out/report.xml" yields "report.xml", while
            // "out/results" yields the default name plus ".json" or ".xml".
            var isFileDestination = !string.IsNullOrEmpty(destination)
                && (File.Exists(destination) || (!Directory.Exists(destination) && Path.GetExtension(destination) != string.Empty));

            // The extension is computed even when the destination's own file name is used, so an
            // unknown report type still throws here.
            return isFileDestination ? Path.GetFileName(destination) : filename + extension;
        }

        private static string GetReportFileExtension(string reportType)
        {
            // Both comparisons ignore case, so "junit", "JUnit" and "Junit" all give ".xml".
            if (string.Equals(reportType, "Junit", StringComparison.OrdinalIgnoreCase))
            {
                return ".xml";
            }

            if (string.Equals(reportType, "UiPath", StringComparison.OrdinalIgnoreCase))
            {
                return ".json";
            }

            throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.TestTypeUnsupported, reportType));
        }

        private async Task ConvertToJUnitReport(UiPathTestReport reportRoot, string outputPath, RunTestsOptions options)
        {
            // The folder id and expanded Orchestrator URL are passed to the converter alongside
            // the report and output path.
            var folderId = await _orchestratorConnectionData.FolderId();
            var orchestratorUrl = options.ExpandOrchestratorUrl();
            await new JUnitTestReportConverter().Convert(reportRoot, outputPath, orchestratorUrl, folderId);
        }

        private static int GetReportExecutionResult(UiPathTestReport reportRoot)
        {
            // Exit code 0 only when every test set execution in the report has status
            // "Successful"; a report with no executions also gives 0 because All is true on an
            // empty sequence.
            return reportRoot.TestSetExecutions.All(tse => tse.Status == TestSetExecutionStatus.Successful.ToString()) ? 0 : 1;
        }

        /// <summary>
        /// Needs a project path, and an environment only for classic folders. It packs into a fresh
        /// temp folder, deploys the package and creates a test set for the resulting release and
        /// version.
        /// </summary>
        private async Task<TestSetDescriptor> CreateTransientTestSet(RunTestsOptions options, Guid correlationId)
        {
            // Fetched first because the environment check below and the deployment both depend on
            // classic versus modern folders.
            var destinationType = await _orchestratorConnectionData.DestinationType();
            if (!options.ProjectPath.HasContent())
            {
                throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.InvalidProjectJsonPath, options.ProjectPath, Environment.UserName));
            }
            if (!options.Environment.HasContent() && destinationType == OrchestratorDestination.ClassicFolder)
            {
                throw new CommandException(UiPath_Extensions_CommandLine_Core.MissingEnvironment);
            }
            var environmentName = options.Environment;
            var projectFile = options.ProjectPath;

            try
            {
                // A directory path is taken to hold project.json; File.GetAttributes throws for a
                // path that does not exist, which the catch below reports as an invalid project
                // path.
                if ((File.GetAttributes(options.ProjectPath) & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    projectFile = Path.Combine(options.ProjectPath, "project.json");
                }

                if (!File.Exists(projectFile))
                {
                    throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.InvalidProjectJsonPath, options.ProjectPath, Environment.UserName));
                }
            }
            catch (Exception e)
            {
                throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.InvalidProjectJsonPath, options.ProjectPath, Environment.UserName) + Environment.NewLine + e.Message);
            }

            var tempDirPath = Path.GetTempPath();
            // A new GUID-named folder ensures the pack output is the only content, since
            // PublishTransient uploads the first file it finds there.
            var packFolder = Path.Combine(tempDirPath, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(packFolder);
            var projectVersion = await PackTransient(options, projectFile, packFolder);

            var releaseId = await PublishTransient(packFolder, environmentName, destinationType, options, correlationId);

            // No matching release was found among those the deployment created.
            if (!releaseId.HasValue)
            {
                throw new CommandException(UiPath_Extensions_CommandLine_Core.InternalDeploymentError);
            }

            var packageName = _packageUtilService.GetPackageName(projectFile) + "_Tests";
            // Example: package "Demo_Tests" gives a name like "CI_<UTC round-trip
            // timestamp>_Demo_Tests_<version>", so each run creates a distinctly named set.
            var testSetName = $"CI_{DateTime.UtcNow.ToString("O")}_{packageName}_{projectVersion}";
            return await CreateTestSet(options, testSetName, packageName, projectVersion.ToString(), releaseId.Value, environmentName, options.OrganizationUnit);
        }

        /// <summary>
        /// Packs the project to destinationFolder as a prerelease version derived from the current
        /// one and returns the version PackProject reports. Any failure, including feed lookup,
        /// becomes CommandException with the original message appended.
        /// </summary>
        private async Task<ProjectVersion> PackTransient(RunTestsOptions options, string projectPath, string destinationFolder)
        {
            try
            {
                var currentVersion = _packService.GetCurrentVersion(projectPath);
                // The current version is stepped with Minor mode and Decrement update type, then
                // flagged as prerelease before use as NewVersion.
                var nextVersion = ProjectVersion.SetIsPrerelease(
                    ProjectVersion.NextVersion(currentVersion, ProjectVersionMode.Minor, ProjectVersionUpdateType.Decrement),
                    true);
                // For some reason, when we deserialize ProjectPublishSettings instance passed to PublishProject above, some collection are set to null. Therefore, we need to create our own instance.
                var publishSettings = new ProjectPublishSettings
                {
                    IncludeAllPredefinedFeedModels = true,
                    NewVersion = nextVersion,
                    PublishOutputType = PublishOutputType.OutputFolder,
                    RepositoryUrl = options.RepositoryUrl,
                    RepositoryCommit = options.RepositoryCommit,
                    RepositoryBranch = options.RepositoryBranch,
                    RepositoryType = options.RepositoryType,
                    ProjectUrl = options.ProjectUrl,
                    ReleaseNotes = options.ReleaseNotes
                };

                (string trace, IEnumerable<PackageSourceInfo> sources) = await FeedUtil.GetPackageSourceInfoList(_packageFeedsClient, _orchestratorConnectionData, options, options.DisableBuiltInNugetFeeds, _businessTraceSource);
                // The feed lookup's trace text is logged only when it is non-empty.
                if (!string.IsNullOrEmpty(trace))
                {
                    _businessTraceSource.TraceInformation(trace);
                }

                return await _packService.PackProject(projectPath, currentVersion, destinationFolder, publishSettings, sources);
            }
            catch (Exception e)
            {
                throw new CommandException(UiPath_Extensions_CommandLine_Core.TestPackagingFailed + e.Message);
            }
        }

        /// <summary>
        /// Uploads the first file in packagesPath as a Tests package, waits for the upload's
        /// background tasks, deploys it and returns the id of the matching release, or null if none
        /// matches.
        /// </summary>
        private async Task<long?> PublishTransient(string packagesPath, string environmentName, OrchestratorDestination destinationType, RunTestsOptions options, Guid correlationId)
        {
            var packages = Directory.GetFiles(packagesPath);

            // An empty folder means packing produced nothing and stops here with CommandException.
            if (packages.Length == 0)
            {
                throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.TestIntermediatePackagesNotFound, packagesPath));
            }

            var uploadPackageModel = await _deployService.UploadPackage(correlationId.ToString(), packages[0], PackageType.Tests, options.OrchestratorUrl, options.OrchestratorTenant);
            var package = uploadPackageModel;
            await _uploadPackageUtilService.WaitForBackgroundTasksToBeDone(correlationId);
            package.Type = PackageType.Tests;

            // Modern folders deploy without environments; classic folders deploy to the single
            // named environment.
            var createdReleases = await _deployService.DeployPackage(options, package, destinationType, destinationType == OrchestratorDestination.ModernFolder ? null : new HashSet<string> { environmentName }, null);
            // The first release marked as latest version, or whose process version equals the
            // uploaded package version, is chosen.
            return createdReleases.FirstOrDefault(r => (r.IsLatestVersion.HasValue && r.IsLatestVersion.Value) || r.ProcessVersion == package.Version)?.Id;
        }

        /// <summary>
        /// Asks Orchestrator to build a test set from the release and version and wraps the
        /// returned id in a descriptor that lists the single test package; any failure is reported
        /// as a test set not found for that name and folder.
        /// </summary>
        private async Task<TestSetDescriptor> CreateTestSet(BaseAuthenticatedOptions options, string testSetName, string packageName, string packageVersion, long releaseId, string environmentName, string folderName)
        {
            try
            {
                var testSetId = (await _testAutomationClient.CreateTestSetForReleaseVersionAsync(
                    new BuildTestSetRequestMessage
                    {
                        ReleaseId = releaseId,
                        VersionNumber = packageVersion
                    })).Body;

                return new TestSetDescriptor
                {
                    Id = testSetId,
                    Name = testSetName,
                    EnvironmentName = environmentName,
                    FolderName = folderName,
                    Packages = new List<TestPackageDescriptor> { new TestPackageDescriptor
                    {
                        Name = packageName,
                        Version = packageVersion
                    } },
                };
            }
            catch (Exception e)
            {
                throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.TestSetNotFound, testSetName, options.OrganizationUnit), e);
            }
        }

        private async Task<TestSetDescriptor> GetTestSet(RunTestsOptions options)
        {
            // The name is placed in an OData string literal, so each single quote is doubled.
            // Example: Smoke's becomes Smoke''s in the filter.
            var testSetName = options.TestSet;
            var escapedTestSetName = testSetName?.Replace("'", "''");
            // Sorting by Id descending makes the most recently created set win when several share
            // the name.
            var testSet = (await _testSetsClient.GetAsync(filter: $"Name eq '{escapedTestSetName}'", orderby: "Id desc", expand: "Environment,Packages,TestCases")).Body.Value.FirstOrDefault();

            if (testSet != null)
            {
                return new TestSetDescriptor
                {
                    Id = testSet.Id.Value,
                    Name = testSetName,
                    Packages = testSet.Packages.Select(p => new TestPackageDescriptor { Name = p.PackageIdentifier, Version = p.VersionMask })
                        .ToList(),
                    EnvironmentName = testSet.Environment?.Name,
                    FolderName = options.OrganizationUnit
                };
            }

            // No set with that name is visible, so the run stops before anything executes.
            throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.TestSetNotFound, testSetName, options.OrganizationUnit));
        }

        /// <summary>
        /// Starts the execution, polls until it is neither running nor pending, saves the report on
        /// each poll and retries failed or cancelled cases. Returns false only when an
        /// OperationCanceledException ends the polling, for example when the timeout elapses.
        /// </summary>
        private async Task<bool> ExecuteTestSet(
            TestSetDescriptor testSet,
            string testResultsPath,
            bool attachRobotLogs,
            int retryCount,
            TimeSpan? timeout)
        {
            _businessTraceSource.TraceInformation(UiPath_Extensions_CommandLine_Core.TestSetExecutionStarting, testSet.Name.WrapPii());

            var executionId = (await _testAutomationClient.StartTestSetExecutionAsync(
                    testSet.Id,
                    triggerType: ExecutionTriggerType.Api)).Body;

            _businessTraceSource.TraceInformation(UiPath_Extensions_CommandLine_Core.TestSetExecutionStarted, testSet.Name.WrapPii(), executionId);

            // This token bounds the whole polling phase, including test case lookup, every poll,
            // every delay and every reexecute call.
            var cts = timeout.HasValue ? new CancellationTokenSource(timeout.Value) : new CancellationTokenSource();

            // Errors while cancelling are swallowed so that cancellation paths never throw a
            // second exception.
            async Task TryCancelExecutionAsync()
            {
                try
                {
                    await _testAutomationClient.CancelTestSetExecutionAsync(executionId);
                }
                catch (Exception)
                {
                    // ignored on purpose
                }
            }

            // Runs when the console signals a cancel request: it records the request once, logs it
            // and blocks up to 30 seconds for the server-side cancel call.
            void CancelConsoleFromUser(object sender, EventArgs e)
            {
                if (_cancellationRequestedFromConsole)
                {
                    return;
                }

                _cancellationRequestedFromConsole = true;
                _businessTraceSource.TraceError(string.Format(UiPath_Extensions_CommandLine_Core.TestSetExecutionCanceledFromConsole, executionId));

                TryCancelExecutionAsync().Wait(TimeSpan.FromSeconds(30));
            }

            // Subscribed before the try and removed in finally so the handler never outlives this
            // execution, even on exceptions.
            _console.CancellationRequested += CancelConsoleFromUser;

            try
            {
                var testCases = await GetTestCasesAsync(testSet, cts.Token);
                // Test case ids map to their definitions so each execution entry can be given its
                // definition's name and package in the report.
                var testCaseDefinitions = testCases.ToDictionary(t => t.Id.Value);

                // Kept to number attempts in the log. Example: with retryCount 2 the first retry
                // logs 1 and the second logs 2.
                int initialRetries = retryCount;
                bool isExecuting;
                do
                {
                    var execution = await GetTestSetExecutionAsync(executionId, cts.Token);
                    isExecuting = IsTestSetExecutionRunningOrPending(execution);

                    PrintExecutionProgress(execution);

                    // Captured before saving, from the same snapshot, so a retry targets exactly
                    // the cases this poll saw as failed or cancelled.
                    var failedOrCanceledTestCases = execution
                        .TestCaseExecutions
                        .Where(x => x.Status is TestCaseExecutionStatus.Failed or TestCaseExecutionStatus.Cancelled)
                        .ToList();

                    // The report file is rewritten on every poll, so it always reflects the latest
                    // snapshot, including when the loop later stops.
                    await SaveExecution(execution, testSet, testCaseDefinitions, testResultsPath, attachRobotLogs, timeout);

                    if (isExecuting)
                    {
                        // A timeout during this delay throws OperationCanceledException, which
                        // ends polling through the catch below.
                        await DelayExecution(_testResultsPollIntervalSeconds, cts.Token);
                    }
                    else
                    {
                        // Retries are only considered once the set is neither running nor pending;
                        // while it is still executing, the loop just waits and polls again. Nothing
                        // is retried after a cancel from the console.
                        if (retryCount != 0 && failedOrCanceledTestCases.Any() && !_cancellationRequestedFromConsole)
                        {
                            _businessTraceSource.TraceInformation(
                                UiPath_Extensions_CommandLine_Core.TestSetRetry,
                                initialRetries - retryCount + 1,
                                failedOrCanceledTestCases.Count);

                            var testsToRetry = failedOrCanceledTestCases
                                .Select(t => new TestCaseExecutionArgumentsDto { TestCaseExecutionId = t.Id.Value })
                                .ToList();

                            // Reexecution is tried up to three times with a poll-interval pause
                            // after each failure; if it returns any test case executions, polling
                            // resumes.
                            if ((await ReexecuteTestCasesWithResilientStrategy(async () => await _testAutomationClient.ReexecuteTestCasesAsync(new ReexecuteTestCasesOptionsDto { TestCaseExecutions = testsToRetry }, cancellationToken: cts.Token),
                                async () => await DelayExecution(_testResultsPollIntervalSeconds, cts.Token))).Body.Any())
                            {
                                isExecuting = true;
                            }


                            // A retry is used up even when reexecution returned nothing, so the
                            // loop then ends with the current results.
                            retryCount--;
                        }
                    }
                }
                while (isExecuting);

                _businessTraceSource.TraceInformation(UiPath_Extensions_CommandLine_Core.TestSetExecutionFinished, testSet.Name.WrapPii());
            }
            catch (OperationCanceledException)
            {
                // Logs the cancel with the timeout, asks the server to cancel the execution and
                // returns false so Run exits with 1.
                await PrintTestSetExecutionCanceled(executionId, testSet.Name, timeout);
                await TryCancelExecutionAsync();
                return false;
            }
            finally
            {
                _console.CancellationRequested -= CancelConsoleFromUser;
            }

            return true;
        }

        /// <summary>
        /// Calls action up to three times, waiting with delayAction after each failure including
        /// the last, and rethrows the last exception if all three fail. Example: fail, fail,
        /// succeed returns the third result after two waits.
        /// </summary>
        private static async Task<HttpOperationResponse<IReadOnlyList<TestCaseExecutionDto>>> ReexecuteTestCasesWithResilientStrategy(Func<Task<HttpOperationResponse<IReadOnlyList<TestCaseExecutionDto>>>> action, Func<Task> delayAction)
        {
            var lastException = new Exception();

            int retryCount = 3;
            while (retryCount > 0)
            {
                try
                {
                    return await action();
                }
                catch (Exception e)
                {
                    await delayAction();
                    lastException = e;
                    retryCount--;
                }
            }

            throw lastException;
        }

        private async Task<IEnumerable<TestCaseDto>> GetTestCasesAsync(TestSetDescriptor testSet, CancellationToken cancellationToken)
        {
            // Only a few test case fields are selected, with Definition expanded so names and
            // package identifiers are available for the report.
            var testSetDetails = await _testSetsClient.GetByIdAsync(testSet.Id, null, "TestCases,Name", "TestCases($expand=Definition;$select=Id,Definition,DefinitionId,ReleaseId,VersionNumber),Packages", cancellationToken);
            var testCases = testSetDetails.Body?.TestCases;

            // A missing test case list stops the run; an empty list is accepted.
            if (testCases == null)
            {
                throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.NoTestCasesFoundError, testSet.Name, testSet.Id));
            }

            return testCases;
        }

        private async Task<TestSetExecutionDto> GetTestSetExecutionAsync(long? executionId, CancellationToken cancellationToken)
        {
            // Assertions are expanded because the report's failure and error counts depend on
            // them.
            var execution = (await _testSetExecutionsClient.GetByIdAsync(executionId.Value, null, null, "TestCaseExecutions($expand=TestCaseAssertions)", cancellationToken)).Body;
            return execution;
        }

        private static bool IsTestSetExecutionRunningOrPending(TestSetExecutionDto execution)
        {
            // A null execution counts as finished, which ends the polling loop.
            return execution != null && execution.Status is TestSetExecutionStatus.Running or TestSetExecutionStatus.Pending;
        }

        private void PrintExecutionProgress(TestSetExecutionDto execution)
        {
            var totalCount = execution.TestCaseExecutions.Count;
            // The second count passed to the message covers only failed and cancelled cases, the
            // first only running ones, the third all cases.
            var completedCount = execution.TestCaseExecutions.Count(testCaseExecution => testCaseExecution.Status is TestCaseExecutionStatus.Failed or TestCaseExecutionStatus.Cancelled);
            var inProgressCount = execution.TestCaseExecutions.Count(testCaseExecution => testCaseExecution.Status == TestCaseExecutionStatus.Running);

            _businessTraceSource.TraceInformation(
                UiPath_Extensions_CommandLine_Core.TestSetExecutionInProgress,
                inProgressCount,
                completedCount,
                totalCount,
                _testResultsPollIntervalSeconds);
        }

        private async Task PrintTestSetExecutionCanceled(long? executionId, string testSetName, TimeSpan? timeout)
        {
            // The timeout is shown in seconds, or "MAX" when there is none.
            _businessTraceSource.TraceError(string.Format(
                UiPath_Extensions_CommandLine_Core.TestSetExecutionCanceled,
                executionId,
                testSetName.WrapPii(),
                timeout.HasValue ? timeout.Value.TotalSeconds.ToString() : "MAX"));
        }

        /// <summary>
        /// Cancellable wait; cancellation throws instead of returning early.
        /// </summary>
        private static async Task DelayExecution(int seconds, CancellationToken cancellationToken)
        {
            await Task.Delay(TimeSpan.FromSeconds(seconds), cancellationToken);
        }

        /// <summary>
        /// Waits 1.5 seconds, then reads the robot logs whose JobKey equals the test case
        /// execution's job key, blocking on the result. It uses its own token with the same timeout
        /// length as the run.
        /// </summary>
        private async Task<IEnumerable<LogDto>> GetRobotLogs(TestCaseExecutionDto testCaseExecution, TimeSpan? timeout)
        {
            var cts = timeout.HasValue ? new CancellationTokenSource(timeout.Value) : new CancellationTokenSource();

            await Task.Delay(TimeSpan.FromSeconds(1.5), cts.Token); // Wait for logs to be processed

            return _robotLogsClient.GetAsync(filter: $"JobKey eq {testCaseExecution.JobKey}", cancellationToken: cts.Token).Result.Body.Value;
        }

        private async Task SaveExecution(
            TestSetExecutionDto currentExecution,
            TestSetDescriptor testSetDescriptor,
            Dictionary<long, TestCaseDto> testCaseDefinitions,
            string testResultsPath,
            bool attachRobotLogs,
            TimeSpan? timeout)
        {
            // Builds one task per test case execution; with robot logs enabled, logs are fetched
            // again for every test case on each poll.
            var testCases = GetTestCases(currentExecution, testCaseDefinitions, attachRobotLogs, timeout);
            // Duration in milliseconds, or 0 until both start and end times are present.
            var time = currentExecution.EndTime != null && currentExecution.StartTime != null
                ? (currentExecution.EndTime - currentExecution.StartTime).Value.TotalMilliseconds
                : 0D;
            var testSetRun = await GetTestSetRun(currentExecution, testSetDescriptor, testCases, time);
            WriteTestReportToFile(testResultsPath, new UiPathTestReport(testSetRun));
        }

        /// <summary>
        /// Builds the report entry for one test set execution and awaits all test case tasks. A
        /// failed case with any assertion not true (including null) is a failure, a failed case
        /// whose assertions all succeeded, or that has none, is an error; cancelled and skipped
        /// cases count as canceled.
        /// </summary>
        private static async Task<UiPathTestReport.TestSetRun> GetTestSetRun(TestSetExecutionDto currentExecution, TestSetDescriptor testSetDescriptor, List<Task<UiPathTestReport.TestCaseRun>> testCases, double time)
        {
            UiPathTestReport.TestSetRun testSetRun = new UiPathTestReport.TestSetRun
            {
                Name = currentExecution.Name,
                TestCasesCount = currentExecution.TestCaseExecutions.Count,
                FailuresCount = currentExecution
                    .TestCaseExecutions
                    .Count(e => e.Status == TestCaseExecutionStatus.Failed && e.TestCaseAssertions.Any(a => a.Succeeded is not true)),
                ErrorsCount = currentExecution
                    .TestCaseExecutions
                    .Count(e => e.Status == TestCaseExecutionStatus.Failed && e.TestCaseAssertions.All(a => a.Succeeded is true)),
                CanceledCount = currentExecution
                    .TestCaseExecutions
                    .Count(e => e.Status is TestCaseExecutionStatus.Cancelled or TestCaseExecutionStatus.Skipped),
                Status = currentExecution.Status.Value.ToString(),
                Time = time,
                TestCaseExecutions = (await Task.WhenAll(testCases)).ToList(),
                Id = currentExecution.Id ?? -1,
                TestSetId = testSetDescriptor.Id,
                DurationMs = time,
                Packages = testSetDescriptor.Packages.Select(p =>
                    new UiPathTestReport.TestPackage
                    {
                        Name = p.Name,
                        Version = p.Version
                    }).ToList(),
                StartTime = currentExecution.StartTime?.DateTime ?? DateTime.UtcNow,
                Environment = testSetDescriptor.EnvironmentName ?? testSetDescriptor.FolderName
            };
            return testSetRun;
        }

        /// <summary>
        /// The list forces every lambda to start at once, so robot log queries for different test
        /// cases can run together.
        /// </summary>
        private List<Task<UiPathTestReport.TestCaseRun>> GetTestCases(TestSetExecutionDto currentExecution, Dictionary<long, TestCaseDto> testCaseDefinitions, bool attachRobotLogs, TimeSpan? timeout)
        {
            return currentExecution.TestCaseExecutions.Select(
                async testCaseExecution =>
                {
                    // Falls back to the numeric test case id when the definition is unknown or has
                    // no name.
                    string name = testCaseExecution.TestCaseId.Value.ToString();
                    if (testCaseDefinitions.TryGetValue(testCaseExecution.TestCaseId.Value, out TestCaseDto testCase) && !string.IsNullOrEmpty(testCase.Definition?.Name))
                    {
                        name = testCase.Definition.Name;
                    }

                    var time = testCaseExecution.EndTime != null && testCaseExecution.StartTime != null
                        ? (testCaseExecution.EndTime - testCaseExecution.StartTime).Value.TotalMilliseconds
                        : 0D;

                    var env = new UiPathTestReport.TestCaseRun
                    {
                        Id = testCaseExecution.Id ?? -1,
                        TestCaseId = testCaseExecution.TestCaseId ?? -1,
                        Name = name,
                        Status = testCaseExecution.Status.HasValue ? testCaseExecution.Status.Value.ToString() : TestCaseExecutionStatus.Pending.ToString(),
                        JobId = testCaseExecution.JobId.HasValue ? testCaseExecution.JobId.Value.ToString() : "0",
                        Assertions = testCaseExecution.TestCaseAssertions?
                            .Select(a => new UiPathTestReport.TestCaseAssertion
                            {
                                Message = a.Message,
                                Succeeded = a.Succeeded.GetValueOrDefault()
                            }).ToList() ?? new List<UiPathTestReport.TestCaseAssertion>(),
                        PackageIdentifier = testCase?.Definition?.PackageIdentifier ?? string.Empty,
                        StartTime = testCaseExecution.StartTime?.DateTime ?? DateTime.UtcNow,
                        DurationMs = time,
                        DataVariationIdentifier = testCaseExecution.DataVariationIdentifier,
                        EntryPointPath = testCaseExecution.EntryPointPath,
                        VersionNumber = testCaseExecution.VersionNumber,
                        InputArguments = testCaseExecution.InputArguments,
                        OutputArguments = testCaseExecution.OutputArguments,
                        RobotLogs = attachRobotLogs ? await GetRobotLogs(testCaseExecution, timeout) : null
                    };
                    return env;
                }).ToList();
        }

        /// <summary>
        /// Overwrites the whole file with indented JSON each time, so only the latest snapshot
        /// remains.
        /// </summary>
        private static void WriteTestReportToFile(string testResultsPath, UiPathTestReport uiPathTestReport)
        {
            using StreamWriter sw = new StreamWriter(testResultsPath, false);
            using JsonWriter writer = new JsonTextWriter(sw);
            writer.Formatting = Formatting.Indented;

            var serializer = new JsonSerializer();
            serializer.Serialize(writer, uiPathTestReport);
        }

        /// <summary>
        /// Timeout in seconds: 0 means no limit (null), a negative value means 7200 seconds,
        /// anything else is used as given. Example: -5 gives two hours, 90 gives 90 seconds.
        /// </summary>
        private static TimeSpan? GetTimeout(int timeout)
        {
            if (timeout == 0)
            {
                return null;
            }

            return TimeSpan.FromSeconds(timeout < 0 ? 7200 : timeout);
        }

        /// <summary>
        /// Holds what later steps need about the chosen test set: id for API calls, name for
        /// messages and report names, and environment, folder and packages for the report.
        /// </summary>
        private class TestSetDescriptor
        {
            public long Id { get; set; }
            public string Name { get; set; }
            public string EnvironmentName { get; set; }
            public string FolderName { get; set; }
            public IList<TestPackageDescriptor> Packages { get; set; }
        }

        /// <summary>
        /// One package of a test set; for an existing set the version holds its version mask, for a
        /// transient set the exact packed version.
        /// </summary>
        private class TestPackageDescriptor
        {
            public string Name { get; set; }
            public string Version { get; set; }
        }
    }
}
