/*
 * Lists, kills or tries to kill processes. Lookups by name are limited to the caller's session,
 * using ProcessHelper.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace UiPath.Excel.Helpers
{
    internal class ProcessServiceImplementation : IProcessService
    {
        public IEnumerable<int> GetExcelProcessesIds()
        {
            try
            {
                var sessionId = Process.GetCurrentProcess().SessionId;
                // GetProcessesByName runs here, but the session filter and the projection are lazy
                // and only run when the caller enumerates the result.
                return Process
                    .GetProcessesByName("EXCEL")
                    .Where(p => ProcessHelper.GetProcessSessionId(p.Id) == sessionId)
                    .Select(p => p.Id);
            }
            catch (Exception)
            {
                // ignored
            }

            return Enumerable.Empty<int>();
        }

        public void KillAllByName(string processName)
        {
            var sessionId = Process.GetCurrentProcess().SessionId;
            // A process whose session can't be read counts as session 0, so it is killed only when
            // the caller is in session 0.
            foreach (var p in Process.GetProcessesByName(processName).Where(p => ProcessHelper.GetProcessSessionId(p.Id) == sessionId))
            {
                // Each process is awaited before moving on, so all matches have exited when the
                // method returns; an exception from Kill or WaitForExit stops the loop.
                p.Kill();
                p.WaitForExit();
            }
        }

        public void TryKill(int pid)
        {
            // Failures, such as no process having this pid, are ignored.
            try
            {
                Process.GetProcessById(pid).Kill();
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
