/*
 * Starts an executable from start info built by Utils and hands the running Process to the caller,
 * who then owns it.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;
using UiPath.Models;
using UiPath.Robot.Core;
using UiPath.Robot.Core.Properties;

namespace UiPath.Service.Impl
{
    public sealed class UnattendedUserModeStartHelper : IProcessStartHelper
    {
        public UserIdentity Identity => UserIdentity.Current;
        public async Task<Process> Start(string executable, string arguments, CancellationToken ct)
        {
            var process = new Process()
            {
                StartInfo = Utils.GetDotnetProcessStartInfo(executable, arguments),
            };
            try
            {
                // Start returns false when no new process was started, and that case is treated as
                // a failure.
                if (!process.Start())
                    throw new Exception(Resources.Robot_CantStartExecutor);
            }
            catch
            {
                // Releases the Process before the bare rethrow, which keeps the original stack
                // trace.
                process.Dispose();
                throw;
            }
            return process;
        }
    }
}
