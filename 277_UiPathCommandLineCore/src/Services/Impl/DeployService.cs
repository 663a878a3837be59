/*
 * Uploads one or more package files to Orchestrator, then creates or updates the processes
 * (releases) that run them. Run uploads every package path through SelectParallel, then uses the
 * destination type, the environments and the createProcess option to decide whether to stop early.
 * The deploy step waits for each uploaded package to appear in its feed and then follows one of
 * three modes: rows from a CSV file, a single custom process name, or entry-point based creation
 * in a classic or modern folder. Each mode reads the package's existing releases first, patches
 * matching ones to the new version, posts new ones, and reads the releases again at the end. The
 * CSV rows form one list shared by all parallel deploy tasks; each task flags the rows it handled,
 * so Run can warn about the rest afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CsvHelper;
using CsvHelper.Configuration;
using Microsoft.Rest;
using System.Globalization;
using Microsoft.IdentityModel.Tokens;
using TelemetryClient.Util;
using UiPath.CommandLine.Core.Arguments;
using UiPath.CommandLine.Core.Arguments.Package;
using UiPath.CommandLine.Core.Clients;
using UiPath.CommandLine.Core.Exceptions;
using UiPath.CommandLine.Core.Extensions;
using UiPath.CommandLine.Core.IdentityHandlers.Extensions;
using UiPath.CommandLine.Core.Models;
using UiPath.CommandLine.Core.Telemetry;
using UiPath.CommandLine.Core.Telemetry.Data;
using UiPath.CommandLine.Core.Telemetry.Data.Operation;
using UiPath.CommandLine.Core.TraceSources;
using UiPath.CommandLine.Core.Utils;
using UiPath.CommandLine.Core.Utils.Contracts;
using UiPath.Orchestrator.Web.ClientV3;
using Resources = UiPath.CommandLine.Core.Properties.UiPath_Extensions_CommandLine_Core;

// ReSharper disable AccessToModifiedClosure

namespace UiPath.CommandLine.Core.Services.Impl
{
    /// <summary>
    /// Command service behind the deploy command. ServiceBase calls Run with the parsed options and
    /// GetTelemetryData to describe the invocation; UploadPackage and DeployPackage are public and
    /// take explicit arguments, so they can also be called on their own.
    /// </summary>
    public class DeployService : ServiceBase<DeployOptions>, IDeployService
    {
        private readonly IPackageFeedsClient _packageFeedsClient;
        private readonly IProcessesClient _processesClient;
        private readonly ILibrariesClient _librariesClient;
        private readonly IReleasesClient _releasesClient;
        private readonly IEnvironmentsClient _environmentsClient;
        /// <summary>
        /// Source of per-connection facts read throughout: destination type (tenant, classic or
        /// modern folder), feed id, API version and the single-use HttpClient used for uploads.
        /// </summary>
        private readonly IOrchestratorConnectionData _orchestratorConnectionData;
        private readonly IPathUtilService _pathUtilService;
        private readonly IPackageUtilService _packageUtilService;
        /// <summary>
        /// Used only to poll the feed until an uploaded package is available before any release is
        /// pointed at it.
        /// </summary>
        private readonly IUploadPackageUtilService _uploadPackageUtilService;
        /// <summary>
        /// Builds processes and libraries clients over the single-use HttpClient, so the
        /// correlation header added in UploadPackage applies to the upload requests.
        /// </summary>
        private readonly IOrchestratorTransientClientFactory _orchestratorTransientClientFactory;
        private readonly BusinessTraceSource _businessTraceSource;

        public DeployService(IPackageFeedsClient packageFeedsClient, IProcessesClient processesClient, ILibrariesClient librariesClient, IReleasesClient releasesClient, IEnvironmentsClient environmentsClient, IOrchestratorConnectionData orchestratorConnectionData, IPathUtilService pathUtilService, IPackageUtilService packageUtilService, IUploadPackageUtilService uploadPackageUtilService, IOrchestratorTransientClientFactory orchestratorTransientClientFactory, BusinessTraceSource businessTraceSource)
        {
            _packageFeedsClient = packageFeedsClient;
            _processesClient = processesClient;
            _librariesClient = librariesClient;
            _releasesClient = releasesClient;
            _environmentsClient = environmentsClient;
            _orchestratorConnectionData = orchestratorConnectionData;
            _pathUtilService = pathUtilService;
            _packageUtilService = packageUtilService;
            _uploadPackageUtilService = uploadPackageUtilService;
            _orchestratorTransientClientFactory = orchestratorTransientClientFactory;
            _businessTraceSource = businessTraceSource;
        }

        /// <summary>
        /// Returns the process exit code: 0 for success, 1 when an upload produced no package id or
        /// a deploy task reported a non-zero result. The early returns must follow the upload step,
        /// because every package is uploaded whatever the later options say.
        /// </summary>
        protected override async Task<int> Run(DeployOptions options)
        {
            var destinationType = await _orchestratorConnectionData.DestinationType();
            // Resolves the packages option into concrete package file paths, which may be one or
            // several.
            var packagePaths = _pathUtilService.GetPackagePaths(options.PackagesPath);

            var environmentsList = options.Environments?.ToList();
            // One correlation id per command run, so all upload requests of this invocation share
            // the same X-Correlation-ID header.
            var correlationId = Guid.NewGuid();

            // Each path is mapped to UploadedPackageData by the function from UploadPackageAsync;
            // 4 is passed to SelectParallel as its limit argument.
            var uploadedPackages = await packagePaths
                                         .SelectParallel(UploadPackageAsync(options, environmentsList, correlationId, destinationType), 4);

            // A classic folder needs environments to create releases, so with none given the run
            // ends after uploading and returns 0 without checking upload outcomes.
            if (destinationType == OrchestratorDestination.ClassicFolder && (environmentsList == null || environmentsList.Count == 0))
            {
                _businessTraceSource.TraceInformation(Resources.PackageProcessDeploymentSkipped);
                
                return 0;
            }
            
            // Comparing the nullable flag with false means an unset option counts as true, so only
            // an explicit false stops here.
            if (options.CreateProcess == false)
            {
                _businessTraceSource.TraceInformation($"\"createProcess\" option is set to \"false\", no process will be created in the Orchestrator");

                // A package whose upload produced no Id counts as failed; a library upload whose
                // conflict was ignored is one way to get here.
                var anyPackagesFailedToUpload = uploadedPackages.Any(uP => uP.Id == null);
                return anyPackagesFailedToUpload ? 1 : 0;
            }

            // At tenant level, libraries and tests may be uploaded, but a process package needs a
            // folder, so any process package aborts the run with an exception.
            if (destinationType == OrchestratorDestination.Tenant)
            {
                var anyProcesses = uploadedPackages.Where(x => x.Type == PackageType.Process);
                // No folder is specified but one of the packages is a process, throw exception
                if (anyProcesses is not null && anyProcesses.Any())
                {
                    throw new CommandException(Resources.NoFolderSpecifiedForProcessCreation);
                }

                var anyPackagesFailedToUpload = uploadedPackages.Any(uP => uP.Id == null);
                return anyPackagesFailedToUpload ? 1 : 0;
            }

            _businessTraceSource.TraceInformation("\"createProcess\" option is defaulted to \"true\", trying to create process(es) in Orchestrator...");

            // Stays null unless a CSV path is given; DeployPackage checks for null to choose the
            // CSV mode over the other modes.
            IEnumerable<ProcessToCreate> processesToCreate = null;
            
            // if processesNamesFilePath option is provided, we need to create processes based on the csv file
            if (!options.ProcessNames.IsNullOrEmpty())
            {
                // Parsed once and shared by every parallel deploy task; the result is a
                // materialised list, so the IsDeployed flags set during deployment are still there
                // when checked below.
                processesToCreate = GetProcessesToCreateFromCsv(options.ProcessNames);
            }

            // Libraries cannot own processes, so only process and test packages go on to release
            // creation.
            var results = await uploadedPackages
                                .Where(package => package.Type != PackageType.Library)
                                .SelectParallel(DeployPackageAsync(options, environmentsList, destinationType, processesToCreate), 4);

            // Check if any package was not deployed
            if (processesToCreate != null)
            {
                // Any CSV row whose package name matched none of the uploaded packages is still
                // unflagged and is reported as a warning instead of failing the run.
                foreach (var processToCreate in processesToCreate.Where(p => !p.IsDeployed))
                {
                    var warning = $"{processToCreate.PackageName},{processToCreate.EntryPointPath},{processToCreate.ProcessName}";
                    _businessTraceSource.TraceWarning($"No corresponding package found for the following CSV line {warning.WrapPii()}. Skipping process creation.");
                }
            }

            // Each deploy function returns 0 when it completes, so a non-zero exit code here
            // requires a result other than that; failures inside deployment surface as exceptions.
            return results.Any(result => result != 0) ? 1 : 0;
        }

        /// <summary>
        /// Returns the per-package deploy step used by SelectParallel; the options and shared CSV
        /// list are captured in the closure.
        /// </summary>
        private Func<UploadedPackageData, Task<int>> DeployPackageAsync(
            DeployOptions options,
            List<string> environmentsList,
            OrchestratorDestination destinationType,
            IEnumerable<ProcessToCreate> processesToCreate)
        {
            return async package =>
            {
                // Release creation would reference a version the feed does not yet list, so
                // deployment waits until the package is visible; if it never appears, the package
                // is skipped silently and still yields 0.
                var packageSyncedSuccessfully = await _uploadPackageUtilService.WaitForItemAvailabilityInFeed(package.Id, package.Type, package.Version);
                if (packageSyncedSuccessfully && package.Type != PackageType.Library)
                {
                    // The entry point list is copied out of the options for each package, and the
                    // single process name option is passed through as the custom-name mode.
                    await DeployPackage(options, package, destinationType, environmentsList, options.EntryPointPaths?.ToList(), processesToCreate, options.ProcessName);
                }
                return 0;
            };
        }
        
        /// <summary>
        /// Returns the per-path upload step. It detects the package type from the file, validates
        /// it, uploads, and wraps the result with the detected type.
        /// </summary>
        private Func<string, Task<UploadedPackageData>> UploadPackageAsync(
            DeployOptions options,
            List<string> environmentsList,
            Guid correlationId,
            OrchestratorDestination destinationType)
        {
            return async packagePath =>
            {
                var packageType = await _packageUtilService.GetPackageType(packagePath);

                // Test packages in a classic folder need at least one environment, so this
                // combination throws for the path before anything is uploaded.
                if ((environmentsList == null || environmentsList.Count == 0) && packageType == PackageType.Tests && destinationType == OrchestratorDestination.ClassicFolder)
                {
                     throw new CommandException(string.Format(Resources.PackageTestCasesNoEnviromentsOrModern, packagePath));
                }

                // The type stored on the result comes from the local file inspection, not from the
                // uploaded model; Run and DeployPackage rely on it to filter libraries and tests.
                return new UploadedPackageData(
                    await UploadPackage(
                        correlationId.ToString(),
                        packagePath,
                        packageType,
                        options.OrchestratorUrl,
                        options.OrchestratorTenant,
                        options.IgnoreLibraryDeployConflict),
                    packageType);
            };
        }

        /// <summary>
        /// Builds the telemetry record for this run: option flags plus a hash of the folder name,
        /// then the generic operation and Orchestrator details filled in by the two helpers.
        /// </summary>
        protected override ITelemetryData GetTelemetryData(DeployOptions options)
        {
            var operationData = new DeployOperationData($"Cli.{GetType().Name}")
            {
                AutoCreateOrUpdateProcess = options.CreateProcess.GetValueOrDefault(), 
                EnvironmentsIsSet = !options.Environments.IsNullOrEmpty(),
                IsDefaultEntryPoint = options.EntryPointPaths.Equals("Main.xaml"),
                OrchestratorFolderHash = options.OrganizationUnit.HashOut()
            };

            operationData.PopulateOperationData(options);
            operationData.PopulateOrchestratorData(options);

            return operationData;
        }

        /// <summary>
        /// Uploads a package to Processes or Libraries feed.
        /// </summary>
        /// <param name="correlationId">Deploy Command's invocation correlation ID.</param>
        /// <param name="packagePath">The path of the package.</param>
        /// <param name="packageType">Indicates if the package is a library or process.</param>
        /// <param name="orchestratorUrl">Orchestrator's URL.</param>
        /// <param name="orchestratorTenant">The Orchestrator tenant.</param>
        /// <param name="ignoreLibraryDeployConflict">Boolean value indicating whether to ignore the deploy of a library that is already deployed</param>
        /// <returns>The name and version of the package.</returns>
        public async Task<UploadedPackageModel> UploadPackage(string correlationId, string packagePath, PackageType packageType, string orchestratorUrl, string orchestratorTenant, bool ignoreLibraryDeployConflict = false)
        {
            // Every request in this method uses this HttpClient through transient clients, so the
            // correlation header added below reaches the upload calls and not the injected
            // clients.
            var httpClient = _orchestratorConnectionData.SingleUseHttpClient;
            var apiVersion = await _orchestratorConnectionData.ApiVersion();
            var processesClient = _orchestratorTransientClientFactory.GetProcessesClient(httpClient);
            var librariesClient = _orchestratorTransientClientFactory.GetLibrariesClient(httpClient);

            // A null feed id makes process and test packages go to the default processes feed; a
            // value targets that feed, which the log message reports.
            var feedId = await _orchestratorConnectionData.FeedId();

            // The returned object wraps the open file for the upload request and carries a
            // DisposeFunc that must be awaited once the upload calls are done.
            var packageFileParameter = _packageUtilService.GetPackageFileParameter(packagePath);

            var projectName = Path.GetFileNameWithoutExtension(packagePath);
            _businessTraceSource.TraceInformation(Resources.PackageDeployInProgress, projectName.WrapPii(), orchestratorUrl.WrapPii(), orchestratorTenant.WrapPii());

            // inject header with correlation ID for all new requests that are part of the deploy command
            httpClient.AddHeader("X-Correlation-ID", correlationId);

            BulkItemDtoOfString uploadedPackage = null;

            // Process and test packages share the processes upload endpoint; libraries go to the
            // libraries endpoint, which is called without a feed id. Any other package type is not
            // uploaded and leaves uploadedPackage null.
            if (packageType is PackageType.Process or PackageType.Tests)
            {
                if (feedId != null)
                {
                    _businessTraceSource.TraceInformation(Resources.UploadToFolderPackageMessage, packagePath.WrapPii(), orchestratorUrl.WrapPii(), orchestratorTenant.WrapPii(), feedId.Value);
                }
                else
                {
                    _businessTraceSource.TraceInformation(Resources.UploadToPackageMessage, packagePath.WrapPii(), orchestratorUrl.WrapPii(), orchestratorTenant.WrapPii());
                }

                var uploadedPackageOperationResponse = await processesClient.UploadPackageAsync(feedId, apiVersion, file: packageFileParameter.FileParameter);
                // The upload is a bulk call over one file, so only the first returned item is
                // used; an empty result leaves the value null.
                uploadedPackage = uploadedPackageOperationResponse.Body.Value.FirstOrDefault();
            }

            if (packageType is PackageType.Library)
            {
                _businessTraceSource.TraceInformation(Resources.UploadToLibraryMessage, packagePath.WrapPii(), orchestratorUrl.WrapPii(), orchestratorTenant.WrapPii());

                try
                {
                    var uploadedPackageOperationResponse = await librariesClient.UploadPackageAsync(apiVersion: apiVersion, file: packageFileParameter.FileParameter);
                    uploadedPackage = uploadedPackageOperationResponse.Body.Value.FirstOrDefault();
                }
                catch (HttpOperationException ex)
                {
                    // HTTP 409 means the same library version already exists. With the ignore flag
                    // this becomes a warning and uploadedPackage stays null; any other failure, or
                    // a conflict without the flag, is rethrown.
                    if (ex.Response?.StatusCode == HttpStatusCode.Conflict && ignoreLibraryDeployConflict)
                    {
                        _businessTraceSource.TraceWarning(ex.Message + " " + projectName + " is already uploaded as a library. Ignoring the conflict and continuing.");
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            // Runs after both upload branches so the file handle is released before the model is
            // built.
            await packageFileParameter.DisposeFunc();

            if (uploadedPackage is not null)
            {
                _businessTraceSource.TraceInformation($"Status: {uploadedPackage.Status?.ToString() ?? "empty"}");
                _businessTraceSource.TraceInformation($"Key: {uploadedPackage.Key.WrapPii()}");
                _businessTraceSource.TraceInformation($"Body: {uploadedPackage.Body.WrapPii()}");
            }

            // Builds the package id, version and key from the file path and the upload response;
            // the response may be null here (conflict ignored or no item returned).
            return await _packageUtilService.GetUploadedPackageModel(packagePath, uploadedPackage);
        }

        /// <summary>
        /// Fetches every release whose ProcessKey equals the package id. The string arguments name
        /// the release fields and the EntryPoint relation to include, so the deploy logic can
        /// compare names, environments and entry point paths.
        /// </summary>
        private async Task<IEnumerable<ReleaseDto>> GetReleases(string packageId)
        {
            return (await _releasesClient.GetAsync(null, null, null, "Id,Name,ProcessKey,ProcessVersion,IsLatestVersion,IsProcessDeleted,EnvironmentName,EnvironmentId,EntryPoint", "EntryPoint", $"ProcessKey eq '{packageId}'"))
                            .Body.Value;
        }
        
        /// <summary>
        /// Creates a process for every environment with latest version of a package.
        /// </summary>
        /// <param name="options">Command Options.</param>
        /// <param name="package">The package.</param>
        /// <param name="targetEnvironmentNames">The environment names for which to create processes.</param>
        /// <param name="entryPointPaths">The entry points for which to create processes.</param>
        /// <param name="processesToCreate">The processes to create or update - used when the option with a CSV file is selected.</param>
        /// <returns>The model built from the created releases.</returns>
        public async Task<IEnumerable<ReleaseDto>> DeployPackage(
            BaseAuthenticatedOptions options,
            UploadedPackageModel package,
            OrchestratorDestination destinationType,
            IEnumerable<string> targetEnvironmentNames,
            IEnumerable<string> entryPointPaths,
            IEnumerable<ProcessToCreate> processesToCreate = null,
            string processName = null)
        {
            // Feed id is needed to look up the uploaded version and its entry points in the same
            // feed it was uploaded to.
            var feedId = await _orchestratorConnectionData.FeedId();

            // Snapshot of the releases before any change; the helpers decide between patch and
            // post from this list, and the method re-queries at the end to return the state after
            // the changes.
            var existingReleases = await GetReleases(package.Id);
            IEnumerable<EntryPointDto> uploadedPackageEntryPoints = new List<EntryPointDto>();

            // Test packages are never queried for entry points, so for them the list stays empty:
            // CSV rows with an entry point path are skipped and the entry point validation below
            // does not run.
            if (package.Type != PackageType.Tests)
            {
                uploadedPackageEntryPoints = await GetUploadedPackageEntryPoints(package, feedId);
            }
            
            if (processesToCreate != null)
            {
                // Package names in the CSV match the package id regardless of case. Each matching
                // row is flagged as deployed once the helper returns, whether it patched, posted
                // or skipped the process.
                foreach (var processToCreate in processesToCreate.Where(p => p.PackageName.Equals(package.Id, StringComparison.InvariantCultureIgnoreCase)))
                {
                    await CreateOrUpdateProcessWithCustomName(package, processToCreate, existingReleases, uploadedPackageEntryPoints);
                    processToCreate.IsDeployed = true;
                }
                
                return await GetReleases(package.Id);
            }

            // if the user provides a process name, we need to create or update the process with that name
            // this is the case only for modern folders right now
            if (processName != null)
            {
                // The single-name mode ignores destination type and environments and creates
                // processes from the given name and entry points.
                await CreateOrUpdateProcessBasedOnSingleCustomName(package, entryPointPaths, processName, existingReleases, uploadedPackageEntryPoints);
                return await GetReleases(package.Id);
            }

            //in this case we want to deploy only the specified entrypoints, if valid
            var validEntryPoints = new List<EntryPointDto>();

            // Default mode: the requested entry points are checked against the package before any
            // release is touched.
            if (entryPointPaths != null && package.Type != PackageType.Tests)
            {
                // Cannot deploy more than one process from one uploaded package. A user can provide more than one release name, but this can be resolved during the deployment (release name will be the same)
                if (destinationType == OrchestratorDestination.ClassicFolder && entryPointPaths.Count() > 1)
                {
                    // A classic-folder release is created per environment with one entry point, so
                    // more than one requested path is rejected.
                    throw new CommandException(Resources.NotSupportedMultipleEntryPointsClassicFolderMessage);
                }

                //get entrypoints from currently uploaded package
                validEntryPoints = uploadedPackageEntryPoints.Where(e => entryPointPaths.Contains(e.Path)).ToList();

                //if user specified an invalid entrypoint, throw an exception
                if (validEntryPoints.Count() != entryPointPaths.Count() && (uploadedPackageEntryPoints.Count() != 0 || entryPointPaths.Count() != 1 || !entryPointPaths.First().Equals("Main.xaml")))
                {
                    // Despite its name this holds the matched paths; removing them from the
                    // request leaves the unmatched ones. Duplicate requested paths make the counts
                    // differ too, and then this difference can be empty.
                    var invalidValues = validEntryPoints.Select(e => e.Path);
                    var badEntrypointValues = entryPointPaths.Except(invalidValues).ToList();
                    throw new CommandException(string.Format(Resources.BadEntryPointsInputForPackage, string.Join(",", badEntrypointValues), package.Id, package.Version));
                }
            }

            if (destinationType == OrchestratorDestination.ClassicFolder)
            {
                _businessTraceSource.TraceInformation(Resources.DeployPackageInClassicFolder);
                // Classic folders take at most one entry point, so only the first valid one (or
                // null) is passed, together with the environment names.
                await DeployPackagesInClassicFolder(options, package, targetEnvironmentNames?.ToImmutableList() ?? ImmutableList<string>.Empty, existingReleases, validEntryPoints.FirstOrDefault());
            }
            else
            {
                _businessTraceSource.TraceInformation(Resources.DeployPackageInModernFolder);
                await DeployPackagesInModernFolder(options, package, existingReleases, validEntryPoints);
            }

            // Re-read so the caller receives releases that include the patches and posts just
            // made.
            return await GetReleases(package.Id);
        }


        /// <summary>
        /// Updates existing releases with the new and latest version of a package.
        /// </summary>
        /// <param name="package">The package.</param>
        /// <param name="updateReleases">Releases to be updated.</param>
        private async Task PatchReleases(
            UploadedPackageModel package,
            IEnumerable<ReleaseDto> updateReleases,
            IEnumerable<EntryPointDto> entryPointsNewPackage)
        {
            _businessTraceSource.TraceInformation(Resources.UpdatePackagesToLatestVersion, string.Join(",", updateReleases.Select(e => e.Name.WrapPii())));
            foreach (var release in updateReleases)
            {
                // When the list is null the lookup short-circuits and the release's own entry
                // point is never read; callers pass null for releases that have no entry point.
                var entryPointId = entryPointsNewPackage?.FirstOrDefault(e => e.Path.Equals(release.EntryPoint.Path))?.Id;
                await _releasesClient.PatchAsync(release.Id.Value, new ReleaseDto
                {
                    ProcessKey = package.Id,
                    ProcessVersion = package.Version,
                    Name = release.Name,
                    Id = release.Id,
                    EntryPointId = entryPointId
                });
            }
        }

        /// <summary>
        /// Reads the process-name CSV into rows of package name, entry point path and process name.
        /// A missing file raises its own message; any later error, including a wrong column count,
        /// is wrapped in one CommandException that names the file and keeps the cause as its inner
        /// exception.
        /// </summary>
        private static IEnumerable<ProcessToCreate> GetProcessesToCreateFromCsv(string processNamesCsvFilePath)
        {
            var processesToCreate = new List<ProcessToCreate>();

            if (!File.Exists(processNamesCsvFilePath))
            {
                throw new CommandException("File path `" + processNamesCsvFilePath + "` provided for process names does not exist");
            }

            try
            {
                var dt = new DataTable();

                // Invariant culture keeps parsing the same on every machine; RFC 4180 mode handles
                // quoted fields, and comment lines are ignored.
                var csvConfig = new CsvConfiguration(CultureInfo.InvariantCulture)
                {
                    AllowComments = true,
                    Mode = CsvMode.RFC4180,
                };
                
                using var reader = new StreamReader(processNamesCsvFilePath, Encoding.UTF8);
                using var csv = new CsvReader(reader, csvConfig);
                using var dr = new CsvDataReader(csv);
                
                // CsvDataReader uses the first record as column names, so that record becomes the
                // table header and is not turned into a process.
                dt.Load(dr);

                foreach (DataRow row in dt.Rows)
                {
                    // Cells are turned into strings and line endings stripped from both ends; the
                    // Trim calls below remove the remaining surrounding spaces.
                    var items = row.ItemArray.Select(x => x?.ToString()?.TrimLineEndingsInFrontAndBack()).ToArray();
                    if (items != null)
                    {
                        // Every row carries as many items as the table has columns, so this check
                        // is decided by the column count read from the header.
                        if (items.Length != 3)
                        {
                            throw new CommandException($"Invalid CSV file format. Expected 3 columns but found {items.Length} columns");
                        }
                        
                        // Example: the row "MyPkg, ,Invoice Run" yields package MyPkg, a null
                        // entry point path (blank after trimming) and process name Invoice Run.
                        processesToCreate.Add(new ProcessToCreate()
                        {
                            PackageName = items[0].Trim(),
                            EntryPointPath = items[1].Trim().IsNullOrEmpty() ? null : items[1].Trim(),
                            ProcessName = items[2].Trim()
                        });
                    }
                }

                return processesToCreate;
            }
            catch (Exception ex)
            {
                throw new CommandException("Error reading csv file `" + processNamesCsvFilePath + "`", ex);
            }
        }

        /// <summary>
        /// Creates or patches the release named by the row. It looks up an existing release by name
        /// regardless of case, skips with a log if that release belongs to another package or if
        /// the entry point path is not in the package, otherwise patches it or posts a new one.
        /// </summary>
        private async Task CreateOrUpdateProcessWithCustomName(UploadedPackageModel package, ProcessToCreate processToCreate, IEnumerable<ReleaseDto> existingReleases, IEnumerable<EntryPointDto> uploadedPackageEntryPoints)
        {
            // existingReleases comes from the ProcessKey query for this package, so a name match
            // is normally a release of the same package; the key check below guards the remaining
            // case.
            var existingRelease = existingReleases.Where(r => r.Name.Equals(processToCreate.ProcessName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            if (existingRelease != null)
            {
                if (!existingRelease.ProcessKey.Equals(package.Id, StringComparison.InvariantCultureIgnoreCase))
                {
                    _businessTraceSource.TraceInformation($"The package of an existing process `{processToCreate.ProcessName}` cannot be updated. Process update is skipped.");
                    return;
                }
            }

            EntryPointDto entryPoint = null;

            // A null path means the release is created or patched with no entry point id; a
            // non-null path must match one of the uploaded version's entry points regardless of
            // case.
            if (processToCreate.EntryPointPath is not null)
            {
                entryPoint = uploadedPackageEntryPoints.FirstOrDefault(e => e.Path.Equals(processToCreate.EntryPointPath, StringComparison.InvariantCultureIgnoreCase));

                if (entryPoint == null)
                {
                    _businessTraceSource.TraceInformation($"Invalid entrypoint path {processToCreate.EntryPointPath.WrapPii()} in csv file. Process creation/update is skipped.");
                    return;
                }
            }

            if (existingRelease != null)
            {
                // The name is taken from the stored release, so an existing process keeps its
                // original capitalisation even if the CSV uses different case.
                await _releasesClient.PatchAsync(existingRelease.Id.Value, new ReleaseDto
                {
                    ProcessKey = package.Id,
                    ProcessVersion = package.Version,
                    Name = existingRelease.Name,
                    Id = existingRelease.Id,
                    EntryPointId = entryPoint?.Id
                });
                _businessTraceSource.TraceInformation(Resources.UpdatePackagesToLatestVersion, existingRelease.Name.WrapPii());
            }
            else
            {
                var releaseDto = (await _releasesClient.PostAsync(new ReleaseDto
                {
                    ProcessKey = package.Id,
                    ProcessVersion = package.Version,
                    Name = processToCreate.ProcessName,
                    EntryPointId = entryPoint?.Id
                })).Body;
                _businessTraceSource.TraceInformation(Resources.CreatedRelease, releaseDto.Id, releaseDto.Key, releaseDto.Name.WrapPii());
            }
        }

        /// <summary>
        /// Finds the uploaded version of the package in the feed and returns its entry points. The
        /// server-side filter narrows by version and the exact string comparison picks the matching
        /// item; no match throws.
        /// </summary>
        private async Task<IEnumerable<EntryPointDto>> GetUploadedPackageEntryPoints(UploadedPackageModel package, Guid? feedId)
        {
            var process = (await _processesClient.GetProcessVersionsAsync(package.Id, feedId, filter: $"Version eq '{package.Version}'")).Body.Value.FirstOrDefault(process => process.Version.Equals(package.Version));

            if (process == null)
            {
                throw new CommandException($"Package with id {package.Id} not found");
            }

            // Entry points are looked up by the key of that version, not by package id, so they
            // describe exactly the version just uploaded.
            return (await _processesClient.GetPackageEntryPointsAsync(process.Key, feedId)).Body.Value;
        }

        /// <summary>
        /// Converts the single process name option into rows and reuses the CSV row logic. One
        /// entry point keeps the name as given; several get the entry point path appended, for
        /// example Billing with Main.xaml and Flows\Run.xaml gives Billing_Main.xaml and
        /// Billing_Flows\Run.xaml; none gives one process with no entry point.
        /// </summary>
        private async Task CreateOrUpdateProcessBasedOnSingleCustomName(
            UploadedPackageModel package,
            IEnumerable<string> entryPointPaths,
            string processName,
            IEnumerable<ReleaseDto> existingReleases,
            IEnumerable<EntryPointDto> uploadedPackageEntryPoints)
        {
            if (entryPointPaths is not null && entryPointPaths.Any())
            {
                if (entryPointPaths.Count() == 1)
                {
                    var processToCreate = new ProcessToCreate()
                    {
                        PackageName = package.Id,
                        EntryPointPath = entryPointPaths.First(),
                        ProcessName = processName
                    };
                    await CreateOrUpdateProcessWithCustomName(package, processToCreate, existingReleases, uploadedPackageEntryPoints);
                }
                else
                {
                    // Lazily built rows; each is created while the loop below enumerates it, and
                    // no IsDeployed flag is read for them.
                    var processesToCreate = entryPointPaths.Select(entryPointPath => new ProcessToCreate()
                    {
                        PackageName = package.Id,
                        EntryPointPath = entryPointPath,
                        ProcessName = processName + "_" + entryPointPath
                    });
                    foreach (var processToCreate in processesToCreate.Where(p => p.PackageName.Equals(package.Id, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        await CreateOrUpdateProcessWithCustomName(package, processToCreate, existingReleases, uploadedPackageEntryPoints);
                    }
                }
                return;
            }

            ProcessToCreate processToCreate1 = new ProcessToCreate()
            {
                PackageName = package.Id,
                EntryPointPath = null,
                ProcessName = processName
            };
            await CreateOrUpdateProcessWithCustomName(package, processToCreate1, existingReleases, uploadedPackageEntryPoints);
        }

        /// <summary>
        /// Modern-folder deployment. With no valid entry points it falls back to one release per
        /// package; otherwise it patches releases already bound to a requested entry point and
        /// creates or renames releases for the remaining paths.
        /// </summary>
        private async Task DeployPackagesInModernFolder(BaseAuthenticatedOptions options, UploadedPackageModel package, IEnumerable<ReleaseDto> existingReleases,
            IEnumerable<EntryPointDto> validEntryPoints)
        {
            // Always true for test packages, because DeployPackage never loads entry points for
            // them.
            if (validEntryPoints.Count() == 0)
            {
                await CreateProcessWhenNoEntryPointSpecified(package, existingReleases);
            }
            else
            {
                var validEntryPointsPath = validEntryPoints.Select(e => e.Path).ToList();

                //releases that will require patch
                var releases = existingReleases.Where(e => validEntryPointsPath.Contains(e.EntryPoint?.Path));
                var releasesWithNoEntryPoints = existingReleases.Where(r => r.EntryPoint == null);

                //entrypoints that will require new releases (posts)
                var newEntryPointPathsToCreate = validEntryPointsPath.Except(releases.Select(r => r.EntryPoint.Path)).ToList();
                var newEntryPointsToCreate = validEntryPoints.Where(dto => newEntryPointPathsToCreate.Contains(dto.Path));

                // Patching happens only for process packages; for tests the existing releases are
                // left on their old version.
                if (package.Type == PackageType.Process)
                {
                    _businessTraceSource.TraceInformation(string.Format(Resources.UpdatePackagesToLatestVersion, string.Join(",", releases.Select(e => e.Name.WrapPii()))));
                    if (releases.Count() > 0)
                    {
                        await PatchReleases(package, releases, validEntryPoints);
                    }

                    if (releasesWithNoEntryPoints.Count() > 0)
                    {
                        // Releases without any entry point are moved to the new version too, with
                        // a null list so their entry point stays unset.
                        await PatchReleases(package, releasesWithNoEntryPoints, null);
                    }
                }

                await CreateProcess(package, existingReleases, newEntryPointsToCreate);
            }

            _businessTraceSource.TraceInformation(Resources.PackageDeployModernSuccess, package.Id.WrapPii(), package.Version, options.OrganizationUnit.WrapPii());
        }

        /// <summary>
        /// Without entry points one release per package is used: its name is the package id. Any
        /// existing release with no entry point id counts as that release and is patched for
        /// process packages instead of creating another one.
        /// </summary>
        private async Task CreateProcessWhenNoEntryPointSpecified(UploadedPackageModel package, IEnumerable<ReleaseDto> existingReleases)
        {
            var releaseWithNoEntryPoint = existingReleases.FirstOrDefault(r => r.EntryPoint?.Id == null);

            if (releaseWithNoEntryPoint == null)
            {
                _businessTraceSource.TraceInformation(Resources.ModernFolderWillCreateRelease);

                var newRelease = new ReleaseDto
                {
                    ProcessKey = package.Id,
                    ProcessVersion = package.Version,
                    Name = package.Id
                };

                var releaseDto = (await _releasesClient.PostAsync(newRelease)).Body;
                _businessTraceSource.TraceInformation(Resources.CreatedRelease.WrapPii(), releaseDto.Id, releaseDto.Key, releaseDto.Name.WrapPii());
            }
            else    //Existing release with no entry points; for backward compatibility with versions of Deploy command that don't provide any entrypoint
            {
                if (package.Type == PackageType.Process)
                {
                    await PatchReleases(package, new[] { releaseWithNoEntryPoint }, null);
                }
            }
        }

        /// <summary>
        /// Posts one release per new entry point, named from the package id and path, unless a
        /// release with that name already exists, in which case that release is patched to the
        /// entry point. This patch runs for every package type.
        /// </summary>
        private async Task CreateProcess(UploadedPackageModel package, IEnumerable<ReleaseDto> existingReleases, IEnumerable<EntryPointDto> newEntryPointsToCreate)
        {
            // A null package id becomes an empty prefix, so names would start with the underscore.
            var releaseName = package.Id ?? "";

            foreach (var entryPoint in newEntryPointsToCreate)
            {
                _businessTraceSource.TraceInformation(string.Format(Resources.ModernFolderWillCreateReleaseWithEntryPoint, package.Id.WrapPii(), entryPoint.Path.WrapPii()));
                // Backslashes become underscores, so Pkg with Flows\Run.xaml is named
                // Pkg_Flows_Run.xaml.
                var newReleaseName = releaseName + "_" + entryPoint.Path.Replace('\\', '_');
                // Matching by generated name regardless of case finds a release created by an
                // earlier run for the same entry point.
                var existingRelease = existingReleases.FirstOrDefault(er => er.Name.Equals(newReleaseName, StringComparison.InvariantCultureIgnoreCase));
                if (existingRelease != null)
                {
                    await PatchReleases(package, new[] { existingRelease }, new[] { entryPoint });
                    _businessTraceSource.TraceInformation(Resources.UpdatePackagesToLatestVersion, entryPoint.Path.WrapPii());
                }
                else
                {
                    var release = new ReleaseDto
                    {
                        ProcessKey = package.Id,
                        ProcessVersion = package.Version,
                        Name = newReleaseName,
                        EntryPointId = entryPoint.Id
                    };
                    var releaseDto = (await _releasesClient.PostAsync(release)).Body;
                    _businessTraceSource.TraceInformation(Resources.CreatedRelease, releaseDto.Id, releaseDto.Key, releaseDto.Name.WrapPii());
                }
            }
        }

        /// <summary>
        /// Classic-folder deployment: compares the target environments with those that already have
        /// releases of this package, checks that every missing environment exists, posts a release
        /// per missing environment, then patches existing ones for process packages.
        /// </summary>
        private async Task DeployPackagesInClassicFolder(
            BaseAuthenticatedOptions options,
            UploadedPackageModel package,
            IEnumerable<string> environmentNames,
            IEnumerable<ReleaseDto> existingReleases,
            EntryPointDto entryPoint)
        {
            // Names are upper-cased once so every later comparison against release and environment
            // names ignores case; the hash set also drops duplicates.
            var targetEnvironmentNames = environmentNames.Select(e => e.ToUpperInvariant()).ToImmutableHashSet();
            // releases already existing
            var existingEnvironmentReleases = existingReleases.Where(x => targetEnvironmentNames.Select(te => te.ToUpperInvariant()).Contains(x.EnvironmentName.ToUpperInvariant())).ToList();
            // missing releases
            var environmentNamesWithMissingReleases = targetEnvironmentNames.Except(existingEnvironmentReleases.Select(e => e.EnvironmentName.ToUpper())).ToList();

            IEnumerable<EnvironmentDto> environments = new List<EnvironmentDto>();

            // Builds an OData filter such as Name eq 'DEV' or Name eq 'PROD', doubling single
            // quotes so a name like O'Neil is sent as 'O''NEIL'. No missing names gives an empty
            // filter and no request.
            var filter = string.Join(" or ", environmentNamesWithMissingReleases.Select(s => $"Name eq '{s.Replace("'", "''")}'"));
            if (!string.IsNullOrEmpty(filter))
            {
                environments = (await _environmentsClient.GetAsync(filter: filter)).Body.Value;
            }

            // Each missing name must resolve to exactly one environment; otherwise the names not
            // returned (compared in upper case) are listed in the error and nothing is created.
            if (environments.Count() != environmentNamesWithMissingReleases.Count)
            {
                var invalidEnvNames = string.Join(",", environmentNamesWithMissingReleases.Except(environments.Select(e => e.Name.ToUpperInvariant())));
                throw new CommandException(String.Format(
                    Resources.PackageDeployMissingEnvironmentsError,
                    package.Id,
                    package.Version,
                    invalidEnvNames));
            }

            foreach (var environment in environments)
            {
                if (entryPoint == null)
                {
                    // Without an entry point the release is named after package and environment,
                    // using the environment name as the server returned it.
                    var release = new ReleaseDto()
                    {
                        ProcessKey = package.Id,
                        ProcessVersion = package.Version,
                        Name = package.Id + "_" + environment.Name,
                        EnvironmentName = environment.Name,
                        EnvironmentId = environment.Id
                    };
                    _businessTraceSource.TraceInformation(Resources.ClassicFolderWillCreateRelease, release.Name.WrapPii());
                    var createdRelease = (await _releasesClient.PostAsync(release)).Body;
                    _businessTraceSource.TraceInformation(Resources.CreatedRelease, createdRelease.Id, createdRelease.Key, createdRelease.Name.WrapPii());
                }
                else // entry point specified
                {
                    // With an entry point the id is sent both as EntryPointId and inside an
                    // EntryPoint object carrying only the id.
                    var release = new ReleaseDto()
                    {
                        ProcessKey = package.Id,
                        ProcessVersion = package.Version,
                        Name = package.Id + "_" + environment.Name,
                        EnvironmentName = environment.Name,
                        EnvironmentId = environment.Id,
                        EntryPointId = entryPoint.Id,
                        EntryPoint = new EntryPointDto()
                        {
                            Id = entryPoint.Id
                        }
                    };
                    var createdRelease = (await _releasesClient.PostAsync(release)).Body;
                    _businessTraceSource.TraceInformation(Resources.ClassicFolderWillCreateRelease, createdRelease.Name.WrapPii());
                    _businessTraceSource.TraceInformation(Resources.CreatedRelease, createdRelease.Id, createdRelease.Key, createdRelease.Name.WrapPii());
                }
            }

            // Only process packages are patched. The log lists every existing environment release,
            // but only those below whose entry point matches the current request are patched.
            if (existingEnvironmentReleases.Any() && package.Type == PackageType.Process)
            {
                var updatedPackages = string.Join(",", existingEnvironmentReleases.Select(r => r.Name.WrapPii()).ToArray());
                _businessTraceSource.TraceInformation(Resources.UpdatePackagesToLatestVersion, updatedPackages);

                // get releases with the same entry point provided by the current deploy command
                var existingReleasesWithMatchingEntryPoint = entryPoint == null ? existingEnvironmentReleases.FindAll(r => r.EntryPoint == null) : existingEnvironmentReleases.FindAll(
                        r => r.EntryPoint != null && r.EntryPoint.Path.Equals(entryPoint.Path));
                await PatchReleases(package, existingReleasesWithMatchingEntryPoint, entryPoint != null ? new List<EntryPointDto> { entryPoint } : null);
            }

            // The success message uses the environment names as the user passed them, not the
            // upper-cased set.
            _businessTraceSource.TraceInformation(Resources.PackageDeploySuccess, package.Id.WrapPii(), package.Version, string.Join(", ", environmentNames.Select(env => env.WrapPii())), options.OrganizationUnit.WrapPii());
        }

        /// <summary>
        /// Upload result combined with the type detected from the local file; Id, Version and Key
        /// are copied from the model, and Type is set from the detected type, not from the model.
        /// </summary>
        private class UploadedPackageData : UploadedPackageModel
        {
            public UploadedPackageData(UploadedPackageModel model, PackageType packageType)
            {
                Id = model.Id;
                Version = model.Version;
                Type = packageType;
                Key = model.Key;
            }
        }
    }
    // ReSharper restore AccessToModifiedClosure
}
