/*
 * Compares the packages a project requested with those a restore produced. Each match is traced,
 * and each requested package missing from the restore output is traced as an error and sent to the
 * executor log as a warning.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.NuGet;

namespace UiPath.RemoteDebugging.Agent.Services
{
    public class JobValidator : IJobValidator
    {
        private readonly IExecutorLogger _executorLogger;

        public JobValidator(IExecutorLogger executionMessagingService)
        {
            _executorLogger = executionMessagingService;
        }

        public async Task ValidateRestoreAsync(InstallPackagesResult restoreResult, IReadOnlyCollection<Package> sourcePackageCollection)
        {
            Trace.TraceInformation($"Done restoring {restoreResult.Packages.Count} packages:");

            // Lookups in this set use Package's own equality and hash code.
            var restoredPackages = restoreResult.Packages.ToHashSet();
            // With no requested packages there is nothing to compare, so only the count trace is
            // written.
            if (sourcePackageCollection == null)
            {
                return;
            }

            try
            {
                foreach (var package in sourcePackageCollection)
                {
                    if (!restoredPackages.Contains(package))
                    {
                        var message = $"Package {package} was not restored or was restored with a different version";
                        Trace.TraceError(message);
                        await LogWarningAsync(message);
                    }
                    else
                    {
                        Trace.TraceInformation($"Package {package} restored ok");
                    }
                }
            }
            catch (Exception e)
            {
                // A failure inside the loop, including one from the warning log call, is traced
                // and not rethrown; the remaining packages are not checked.
                Trace.TraceError($"ValidateAsync error: {e}");
            }
        }

        private Task LogWarningAsync(string message) => _executorLogger.LogAsync(new LogReceivedArgs(UiPath.Models.LogLevel.Warn, message));
    }
}
