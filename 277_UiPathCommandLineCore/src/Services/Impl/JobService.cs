/*
 * Starts Orchestrator jobs for a process found by name and can wait for them to finish. RunJobs
 * resolves the release and picks a start strategy from the folder's destination type and the
 * options: modern-folder job count with an optional user and machine, an explicit robot list, or a
 * plain job count. It can also attach input arguments from a JSON file. ExecuteStartJob then
 * starts the jobs and, when waiting, polls their states until none is still pending or running.
 * WriteTheResults fetches each finished job, derives an overall status, optionally writes a
 * results file, and throws when jobs did not succeed. A timeout or a console cancellation makes
 * the code kill the started jobs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.CommandLine.Core.Arguments.Job;
using UiPath.CommandLine.Core.Clients;
using UiPath.CommandLine.Core.Exceptions;
using UiPath.CommandLine.Core.Extensions;
using UiPath.CommandLine.Core.IdentityHandlers.Utils;
using UiPath.CommandLine.Core.Telemetry;
using UiPath.CommandLine.Core.Telemetry.Data;
using UiPath.CommandLine.Core.Telemetry.Data.Operation;
using UiPath.CommandLine.Core.TraceSources;
using UiPath.CommandLine.Core.Utils;
using UiPath.Orchestrator.Web.ClientV3;
using TelemetryClient.Util;
using Resources = UiPath.CommandLine.Core.Properties.UiPath_Extensions_CommandLine_Core;

namespace UiPath.CommandLine.Core.Services.Impl;

/// <summary>
/// Implements the run-job command: Run delegates to RunJobs and turns its result into an exit code,
/// and GetTelemetryData builds the telemetry record for the same options.
/// </summary>
public class JobService : ServiceBase<RunJobOptions>, IJobService
{
    private readonly IConsole _console;
    private readonly IReleasesClient _releasesClient;
    private readonly IRobotsClient _robotsClient;
    private readonly ISessionsClient _sessionsClient;
    private readonly IJobsClient _jobsClient;
    private readonly IOrchestratorConnectionData _orchestratorConnectionData;
    private readonly BusinessTraceSource _businessTraceSource;
    /// <summary>
    /// Seconds between state polls, 20 unless the constructor is given another value; it is both
    /// the Task.Delay length and the interval reported in each progress trace.
    /// </summary>
    private readonly int _testResultsPollIntervalSeconds;

    /// <summary>
    /// Set by the first console cancellation so that later events do not send further stop
    /// requests; nothing in this class resets it, so it holds for the instance's lifetime.
    /// </summary>
    private bool _cancellationRequestedFromConsole;

    public JobService(
        IConsole console,
        IReleasesClient releasesClient,
        IRobotsClient robotsClient,
        ISessionsClient sessionsClient,
        IJobsClient jobsClient,
        IOrchestratorConnectionData orchestratorConnectionData,
        BusinessTraceSource businessTraceSource,
        int testResultsPollIntervalSeconds = 20)
    {
        _console = console;
        _releasesClient = releasesClient;
        _robotsClient = robotsClient;
        _sessionsClient = sessionsClient;
        _jobsClient = jobsClient;
        _orchestratorConnectionData = orchestratorConnectionData;
        _businessTraceSource = businessTraceSource;
        _testResultsPollIntervalSeconds = testResultsPollIntervalSeconds;
    }

    protected override ITelemetryData GetTelemetryData(RunJobOptions options)
    {
        // User-supplied identifying values are hashed with HashOut before they enter telemetry;
        // the two flags default to true when unset, the same defaults ExecuteStartJob and
        // WriteTheResults apply.
        var data = new RunJobOperationData($"Cli.{GetType().Name}")
        {
            ProcessHash = options.ProcessName.HashOut(),
            InputParamsHash = options.ParametersFilePath.HashOut(),
            Priority = options.Priority,
            JobType = options.JobType,
            NumberOfJobs = options.JobsCount,
            UserHash = options.User.HashOut(),
            MachineHash = options.Machine.HashOut(),
            OutputHash = options.ResultFilePath.HashOut(),
            Timeout = options.Timeout,
            FailTaskOnJobFail = options.FailWhenJobFails ?? true,
            WaitForJobCompletion = options.WaitForJobCompletion ?? true
        };
        data.PopulateOperationData(options);
        data.PopulateOrchestratorData(options);
        return data;
    }

    /// <summary>
    /// Returns the ids of the started jobs, or null when the process, a user, a machine or a robot
    /// cannot be found, when the parameters file is rejected, or when waiting times out; a
    /// CommandException raised while waiting propagates instead.
    /// </summary>
    public async Task<IEnumerable<long>> RunJobs(RunJobOptions options)
    {
        var folderId = await _orchestratorConnectionData.FolderId();
        var destinationType = await _orchestratorConnectionData.DestinationType();

        // A timeout of 0 means no limit, a negative value means 1800 seconds, and a positive value
        // is taken as seconds; for example, -1 gives 30 minutes.
        var timeout = GetTimeout(options.Timeout);

        // The name filter is an exact OData equality, with quotes doubled by EscapeODataString, so
        // O'Neil is sent as 'O''Neil'.
        var releases = (await _releasesClient.GetAsync(filter:$"Name eq '{EscapeODataString(options.ProcessName)}'")).Body.Value;

        if (releases.Count == 0)
        {
            _businessTraceSource.TraceError(
                string.Format(
                    Resources.InvalidProcessNameError,
                    options.ProcessName.WrapPii()
                ));
            return null;
        }

        // Every matching release is logged, but only the first one is started below.
        releases.ForEach(async r => _businessTraceSource.TraceInformation(Resources.FoundProcessMessage, r.Name.WrapPii()));
        
        var release = releases[0];

        var startJobParameters = new StartJobsRequest
        {
            StartInfo = new StartProcessDto
            {
                ReleaseKey = release.Key,
                JobPriority = options.Priority,
                Source = JobSource.Agent
            }
        };

        // In a modern folder the server spreads JobsCount jobs itself, and the runtime type
        // defaults to Unattended when no job type is given.
        if (destinationType is OrchestratorDestination.ModernFolder)
        {
            _businessTraceSource.TraceInformation(Resources.RunProcessModernFolderMessage, options.OrganizationUnit.WrapPii());

            startJobParameters.StartInfo.Strategy = StartStrategy.ModernJobsCount;
            startJobParameters.StartInfo.JobsCount = options.JobsCount;
            startJobParameters.StartInfo.RuntimeType = options.JobType ?? RobotType.Unattended;

            if (options.User.HasContent())
            {
                var filter = $"Username eq '{EscapeODataString(options.User)}'";

                // For unattended runs the robot lookup is narrowed to robots of type Unattended,
                // so a user with only other robot types is reported as not found.
                if (startJobParameters.StartInfo.RuntimeType == RobotType.Unattended)
                {
                    filter += " and Type eq 'Unattended'";
                }

                // The folder id is cast without a null check here; at most five robots are
                // fetched, and only the first becomes the target robot.
                var robots = (await _robotsClient.GetRobotsFromFolderAsync(
                    (long) folderId!,
                    select:"Id,Username,Name,Type,HostingType",
                    filter:filter,
                    top:5)).Body.Value;

                if (!robots.Any())
                {
                    _businessTraceSource.TraceError(
                        string.Format(
                            Resources.NoRobotWithName,
                            options.User.WrapPii()
                        ));

                    return null;
                }
                            
                _businessTraceSource.TraceInformation(Resources.FoundRobotsWithUserMessage, options.User.WrapPii());
                robots.ForEach(async r => _businessTraceSource.TraceInformation(Resources.FoundRobotMessage, r.Name.WrapPii(), r.Id, r.MachineName.WrapPii()));

                startJobParameters.StartInfo.RobotIds = new List<long>{ robots[0].Id.Value };
            }

            if (options.Machine.HasContent())
            {
                // Only responsive sessions with Available status are considered; the first of at
                // most five becomes the single target session.
                var filter = $"HostMachineName eq '{EscapeODataString(options.Machine)}' and IsUnresponsive eq false and Status eq 'Available'";

                var machines = (await _sessionsClient.GetMachineSessionRuntimesByFolderIdAsync(
                    (long) folderId!,
                    select: "SessionId,HostMachineName",
                    filter:filter,
                    top:5)).Body.Value;

                if (!machines.Any())
                {
                    _businessTraceSource.TraceError(
                        string.Format(
                            Resources.NoMachineWithName,
                            options.Machine.WrapPii()));
                    return null;
                }
                            
                machines.ForEach(async m => _businessTraceSource.TraceInformation(Resources.FoundMachineMessage, m.MachineName.WrapPii(), m.MachineType, m.RuntimeType, m.Status));

                startJobParameters.StartInfo.MachineSessionIds = new List<long>{ machines[0].SessionId.Value };
            }
        }
        else if (options.Robots is not null && options.Robots.Any())
        {
            _businessTraceSource.TraceInformation(string.Format(
                Resources.RunProcessNotModernMessage,
                options.OrganizationUnit.WrapPii()));

            // Outside modern folders an explicit robot list becomes an OR of name filters; for
            // example, robots A and B give "Name eq 'A' or Name eq 'B'".
            var names = options.Robots.Select(robotName => $"Name eq '{EscapeODataString(robotName)}'").ToList();
            var allNames = string.Join(" or ", names);
            var robots = (await _robotsClient.GetAsync(
                select: "Id,Name,Type,HostingType",
                filter: allNames)).Body.Value;

            var robotIds = robots.Select(r => r.Id!.Value).ToList();
            // A count mismatch means that some names were not found, or that a name was repeated:
            // A, A builds two filters but matches one robot. In that case FindAll finds nothing
            // missing, so the fallback below reports every given name.
            if (robotIds.Count != names.Count)
            {
                var notFoundRobots = options.Robots.ToList().FindAll(name => robots.FirstOrDefault(robot => robot.Name.Equals(name)) == null);
                if (notFoundRobots.Count == 0)
                {
                    notFoundRobots = options.Robots.ToList();
                }
                // Builds a comma-separated list from the first name followed by ", " and each
                // remaining name.
                var stringNames = notFoundRobots[0].WrapPii();
                notFoundRobots.GetRange(1, notFoundRobots.Count - 1).ForEach(n => stringNames += ", " + n.WrapPii());
                _businessTraceSource.TraceError(
                    string.Format(Resources.NoRobotWithNamesError, stringNames));

                return null;
            }

            // Specific targets exactly the resolved robot ids, one job per robot.
            startJobParameters.StartInfo.Strategy = StartStrategy.Specific;
            startJobParameters.StartInfo.RobotIds = robotIds;
            
            robots.ForEach(async r => _businessTraceSource.TraceInformation(Resources.FoundRobotMessage, r.Name.WrapPii(), r.Id, r.MachineName.WrapPii()));
        }
        else
        {
            // Neither a modern folder nor a robot list was given, so the server picks robots for
            // JobsCount jobs.
            _businessTraceSource.TraceInformation(Resources.RunProcessWithoutRobotsMessage);
            startJobParameters.StartInfo.Strategy = StartStrategy.JobsCount;
            startJobParameters.StartInfo.JobsCount = options.JobsCount;
        }

        if (options.ParametersFilePath.HasContent())
        {
            if (!File.Exists(options.ParametersFilePath))
            {
                _businessTraceSource.TraceError(
                    string.Format(
                        Resources.ParametersJsonFilePathIsInvalidError,
                        options.ParametersFilePath.WrapPii()
                    ));
                return null;
            }

            // The extension check is case-sensitive, so a file ending in ".JSON" is rejected; the
            // content itself is not parsed and is passed on as the raw input-arguments string.
            if (!Path.GetExtension(options.ParametersFilePath).Equals(".json"))
            {
                _businessTraceSource.TraceError(
                    string.Format(
                        Resources.InvalidFileFormatError,
                        Path.GetExtension(options.ParametersFilePath)
                    ));
                return null;
            }

            using (var reader = new StreamReader(options.ParametersFilePath))
            {
                var inputArgs = reader.ReadToEnd();
                startJobParameters.StartInfo.InputArguments = inputArgs;

                _businessTraceSource.TraceInformation(Resources.ParametersFilePathMessage, options.ParametersFilePath.WrapPii());
            }
        }

        return await ExecuteStartJob(startJobParameters, options, timeout);
    }

    protected override async Task<int> Run(RunJobOptions options)
    {
        var jobIds = await RunJobs(options);
        // Any null from RunJobs becomes exit code 1; started jobs give 0, even when the caller
        // chose not to wait.
        return jobIds == null ? 1 : 0;
    }

    private async Task<IEnumerable<long>> ExecuteStartJob(
        StartJobsRequest startJobParameters,
        RunJobOptions options,
        TimeSpan? timeout)
    {
        _businessTraceSource.TraceInformation(Resources.StartingJobRun);

        _businessTraceSource.TraceInformation(Resources.NumberOfJobRuns,
            startJobParameters.StartInfo.JobsCount ?? startJobParameters.StartInfo.RobotIds.Count);

        // Without waiting, the jobs are started and their ids returned at once, with no polling,
        // results file or failure check.
        if (!(options.WaitForJobCompletion ?? true))
        {
            _businessTraceSource.TraceInformation(Resources.DoNotWaitJobMessage);

            var response = await _jobsClient.StartJobsAsync(startJobParameters);

            return response.Body.Value.Select(j => j.Id!.Value);
        }

        _businessTraceSource.TraceInformation(Resources.WaitJobMessage);

        var startedJobs = await _jobsClient.StartJobsAsync(startJobParameters);

        var jobIds = startedJobs.Body.Value.Select(j => j.Id!.Value);
        // With a timeout, the token cancels itself after that span; without one, nothing in this
        // method cancels it.
        var cts = timeout.HasValue ? new CancellationTokenSource(timeout.Value) : new CancellationTokenSource();

        // The poll re-queries only the started jobs; for example, ids 5 and 7 give "Id eq 5 or Id
        // eq 7".
        var filters = jobIds.Select(id => $"Id eq {id}").ToList();
        var filter  = string.Join(" or ", filters);
        var executing = jobIds.Count();
        
        // The handler is subscribed only while waiting and is always removed in the finally block.
        _console.CancellationRequested += OnCancellationRequested;
        try
        {
            await Task.Run(async () =>
            {
                while (true)
                {
                    try
                    {
                        // The delay comes first, so the first poll happens one interval after the
                        // start; when the timeout expires during the delay, cancellation ends the
                        // wait.
                        await Task.Delay(TimeSpan.FromSeconds(_testResultsPollIntervalSeconds), cts.Token);

                        var response = await _jobsClient.GetAsync(select: "Id,State", filter: filter, cancellationToken: cts.Token);

                        var jobs = response.Body.Value;

                        // An empty poll result is treated as an error, which also kills the jobs
                        // in the catch below.
                        if (jobs == null || !jobs.Any())
                        {
                            throw new CommandException(string.Format(Resources.NoJobsForGivenProcessError, startJobParameters.StartInfo.ReleaseKey));
                        }

                        // A job with no state yet counts as still executing; the loop ends only
                        // when this count reaches zero.
                        executing = jobs.Count(j => 
                            j.State == null ||
                            j.State == JobState.Pending || 
                            j.State == JobState.Running);
                        var succeeded = jobs.Count(j => j.State == JobState.Successful);
                        // This count groups jobs that are stopped, stopping or terminating, and it
                        // is only used for the progress trace.
                        var pending = jobs.Count(j => j.State == JobState.Stopped || j.State == JobState.Stopping || j.State == JobState.Terminating);

                        _businessTraceSource.TraceInformation(Resources.JobsRunningInfos, succeeded, pending, executing, _testResultsPollIntervalSeconds);

                        if (executing == 0)
                        {
                            break;
                        }
                    }
                    catch
                    {
                        // Any failure, cancellation included, kills the started jobs before the
                        // exception is rethrown.
                        await CancelJobExecution();
                        throw;
                    }
                }
                // Results are written only after every job has left the pending and running
                // states; the same token still limits these requests.
                await WriteTheResults(options, jobIds, cts);
                _businessTraceSource.TraceInformation(Resources.FinishedRunningJob, startJobParameters.StartInfo.ReleaseKey);
            }, cts.Token);
        }
        catch (TaskCanceledException)
        {
            // On timeout the stop request runs again here after the one in the inner catch, and
            // the caller receives null rather than an exception.
            _businessTraceSource.TraceError(string.Format(
                Resources.CancellingJobExecutionError,
                startJobParameters.StartInfo.ReleaseKey,
                timeout));

            await CancelJobExecution();

            return null;
        }
        finally
        {
            _console.CancellationRequested -= OnCancellationRequested;
        }

        return jobIds;

        // Kills every started job; any failure of the stop request is swallowed, so the exception
        // being handled is the one rethrown.
        async Task CancelJobExecution()
        {
            if (!jobIds.Any())
            {
                return;
            }

            try
            {
                var stopJobParameters = new StopJobsRequest
                {
                    JobIds = jobIds.ToList(),
                    Strategy = StopStrategy.Kill
                };
                await _jobsClient.StopJobsAsync(stopJobParameters);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        // Sends the kill request on the first console cancellation and blocks for up to 30 seconds
        // while it runs. It does not cancel the token, so polling continues until the killed jobs
        // reach a final state.
        void OnCancellationRequested(object? sender, EventArgs e)
        {
            if (_cancellationRequestedFromConsole)
            {
                return;
            }

            _cancellationRequestedFromConsole = true;

            _businessTraceSource.TraceError(string.Format(
                Resources.RunJobExecutionCanceledFromConsole,
                jobIds.Count()));

            CancelJobExecution().Wait(TimeSpan.FromSeconds(30));
        }
    }

    private async Task WriteTheResults(RunJobOptions options, IEnumerable<long> jobIds, CancellationTokenSource cts)
    {
        // The folder id is added to each log link as the fid query value.
        var folderId = await _orchestratorConnectionData.FolderId();

        // All jobs are fetched concurrently with their Robot expanded; Result is read only after
        // WhenAll has completed.
        var getJobTasks = jobIds.Select(async id => await _jobsClient.GetByIdAsync(id, expand: "Robot", cancellationToken: cts.Token));
        await Task.WhenAll(getJobTasks);
        var jobs = getJobTasks.Select(t => t.Result.Body).ToList();

        // Suspended, stopping and stopped outrank faulted and terminating. For example, one
        // Faulted job and one Stopped job give Suspended; only when neither group appears is the
        // status Successful.
        var status = JobState.Successful;
        if (jobs.Any(j => j.State == JobState.Suspended || j.State == JobState.Stopping || j.State == JobState.Stopped))
        {
            status = JobState.Suspended;
        }
        else if (jobs.Any(j => j.State == JobState.Faulted || j.State == JobState.Terminating))
        {
            status = JobState.Faulted;
        }

        var jobUrl = options.ExpandOrchestratorUrl().ConcatAsUri("jobs/");
        _businessTraceSource.TraceInformation(Resources.JobUrlMessage, jobUrl.WrapPii());

        if (options.ResultFilePath.HasContent())
        {
            // When the path names an existing directory, the file is written as results.json
            // inside it, and the option is updated to that full path.
            if (Directory.Exists(options.ResultFilePath))
            {
                options.ResultFilePath = Path.Combine(options.ResultFilePath, "results.json");
            }

            // An existing results file is deleted and replaced, not appended to.
            if (File.Exists(options.ResultFilePath))
            {
                File.Delete(options.ResultFilePath);
            }

            var results = new JArray();

            jobs.ForEach(j =>
            {
                // Duration is in milliseconds as text, or "-" when the start or end time is
                // missing; output arguments are parsed as a JSON object, or left null.
                var o = new JObject
                {
                    { "jobId", j.Id },
                    { "machine", j.HostMachineName },
                    { "robot", j.Robot?.Name },
                    { "logs", $"{jobUrl}{j.Id}/logs?fid={folderId}" },
                    { "state", j.State.ToString()! },
                    { "duration", (j.EndTime - j.StartTime)?.TotalMilliseconds.ToString() ?? "-" },
                    { "output", j.OutputArguments == null ? null : JsonConvert.DeserializeObject<JObject>(j.OutputArguments) }
                };

                results.Add(o);
            });

            // The file holds a single object: the overall status plus one entry per job.
            var output = new JObject
            {
                { "status", status.ToString() },
                { "result", results }
            };

            File.WriteAllText(options.ResultFilePath, output.ToString());

            _businessTraceSource.TraceInformation(Resources.ResultsAvailableInFile, options.ResultFilePath.WrapPii());
        }

        if (status != JobState.Successful)
        {
            // Unless failing on job failure is turned off, the exception lists the log link of
            // each unsuccessful job. It is not a TaskCanceledException, so it escapes
            // ExecuteStartJob and RunJobs.
            if (options.FailWhenJobFails ?? true)
            {
                var jobsUnsuccessful = jobs.Where(j => j.State is JobState.Stopping or JobState.Terminating or JobState.Faulted or JobState.Stopped or JobState.Suspended);
                var jobsList = new System.Text.StringBuilder();
                jobsList = jobsUnsuccessful.Aggregate(jobsList, (current, j) => current.AppendLine($"{jobUrl.WrapPii()}{j.Id}/logs?fid={folderId}"));

                throw new CommandException(string.Format(Resources.FollowingJobsFailedError, jobsList));
            }
        }
    }

    private static TimeSpan? GetTimeout(int timeout) => timeout != 0 ? TimeSpan.FromSeconds(timeout < 0 ? 1800 : timeout) : null;

    /// <summary>
    /// Doubles single quotes for OData string literals; a null input stays null.
    /// </summary>
    private static string EscapeODataString(string value) => value?.Replace("'", "''");
}
