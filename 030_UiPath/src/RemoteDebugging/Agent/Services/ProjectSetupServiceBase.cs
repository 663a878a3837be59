/*
 * Runs the NuGet restore step shared by project setup services and reports setup progress to the
 * executor log. A subclass supplies the package sources. The restore logs a start and an end step
 * and, when it fails, an error that names the unresolved packages.
 */
using System.Diagnostics;
using NuGet.Configuration;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.NuGet;
using UiPath.RemoteDebugging.Agent.LocalizationResources;
using UiPath.Models;

namespace UiPath.RemoteDebugging.Agent.Services;

public abstract class ProjectSetupServiceBase
{
    private readonly IProjectRestoreSevice _projectRestoreSevice;
    private readonly IExecutorLogger _executorLogger;

    protected ProjectSetupServiceBase(IProjectRestoreSevice projectRestoreSevice, IExecutorLogger executorLogger)
    {
        _projectRestoreSevice = projectRestoreSevice;
        _executorLogger = executorLogger;
    }

    /// <summary>
    /// Awaited inside RestoreNugetPackagesAsync, so any state the override reads must be ready
    /// before the restore starts.
    /// </summary>
    protected abstract Task<IEnumerable<PackageSource>> GetPackageSources();

    protected async Task<InstallPackagesResult> RestoreNugetPackagesAsync(CancellationToken cancellationToken)
    {
        Trace.TraceInformation("Restoring packages...");

        await LogSetupStepAsync(strings.Agent_RestoringPackages);
        var (result, unresolvedPackages) = await _projectRestoreSevice.RestoreNugetPackagesAsync(await GetPackageSources(), cancellationToken);

        // A failed restore is logged but still returned, so callers decide how to react; the
        // finished step is logged in both cases.
        if (!result.Success)
        {
            await LogUnresolvedPackageAsync(unresolvedPackages);
        }

        await LogSetupStepAsync(strings.Agent_PackagesRestored);

        return result;
    }

    protected async Task LogSetupStepAsync(string message)
    {
        LogReceivedArgs log = new(LogLevel.Info, message) { LogSourceType = LogSourceType.Agent };
        await _executorLogger.LogAsync(log);
    }

    private async Task LogUnresolvedPackageAsync(IEnumerable<Package> unresolvedPackages)
    {
        // For packages A 1.0 and B 2.0 this builds "A\t1.0", then a newline and a tab, then
        // "B\t2.0", giving one indented line per package.
        var unresolvedPackagesIds = string.Join(Environment.NewLine + "\t",
            unresolvedPackages.Select(p => $"{p.Id}\t{p.Version}"));
        // With no unresolved packages, only the generic failure text is logged.
        var unresolvedPackagesMessage = unresolvedPackages.Any()
            ? $"{Environment.NewLine}{strings.Agent_RestoringPackages_UnresolvedPackages}{Environment.NewLine}{unresolvedPackagesIds}"
            : string.Empty;

        LogReceivedArgs log = new(LogLevel.Error, $"{strings.Agent_RestoringPackages_Failed}{unresolvedPackagesMessage}") { LogSourceType = LogSourceType.Agent };
        await _executorLogger.LogAsync(log);
    }
}
