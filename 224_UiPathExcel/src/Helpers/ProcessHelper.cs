/*
 * Returns a process's session id, or 0 when the process can't be read, for example when it has
 * exited.
 */
using System.Diagnostics;

namespace UiPath.Excel.Helpers
{
    internal class ProcessHelper
    {
        public static int GetProcessSessionId(int pid)
        {
            var processSessionId = 0;
            try
            {
                processSessionId = Process.GetProcessById(pid).SessionId;
            }
            catch
            {
            }

            return processSessionId;
        }
    }
}
