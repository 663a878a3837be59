/*
 * Starts an external process, optionally asking Windows for elevation, then blocks until the
 * process exits and returns its exit code.
 */
using System;
using System.Diagnostics;

namespace UiPath.Integration.OfficeExtensions.OfficeRepair.OfficeRepairActions
{
    internal class ExternalProcessExecutor : IExternalProcessExecutor
    {
        public int ExecuteProcess(ProcessStartInfo processInfo, bool runAsAdmin)
        {
            // The runas verb only takes effect with shell execute, so both are set on the caller's
            // ProcessStartInfo, which stays changed afterwards.
            if (runAsAdmin)
            {
                //hack to show UAC
                processInfo.Verb = "runas";
                processInfo.UseShellExecute = true;
            }

            using (var process = Process.Start(processInfo))
            {
                if (process == null)
                {
                    throw new ArgumentException(
                        $@"Could not start process {processInfo.FileName} with arguments {processInfo.Arguments}");
                }

                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
