/*
 * Drives the Windows logman tool to start and stop an event trace session named UiPathTrace, which
 * writes to a randomly named .etl file on the user's desktop. StartTracing creates the session and
 * then adds a provider to it. StopTracing ends the session by name, so it belongs after a
 * successful start.
 */
using System.Diagnostics;
using System.IO;

namespace UiPath.CommandLine
{
    class LogmanWrapper
    {
        public static bool StartTracing()
        {
            string fileName = GetTraceFileName();
            if (!ExecuteLogmanWait($@"create trace -ets UiPathTrace -o ""{fileName}"""))
            {
                return false;
            }

            if (!ExecuteLogmanWait(@"update trace -ets UiPathTrace -p {204DE76A-126E-4673-B349-5A5D11D180D7} 0x01 5"))
            {
                return false;
            }

            return true;
        }

        public static bool StopTracing()
        {
            return ExecuteLogmanWait("stop -ets UiPathTrace");
        }

        /// <summary>
        /// Runs logman with a hidden window and blocks until it exits; success means the process
        /// started and then exited with code 0.
        /// </summary>
        private static bool ExecuteLogmanWait(string args)
        {
            Process p = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "logman",
                    Arguments = args,
                    WindowStyle = ProcessWindowStyle.Hidden
                }
            };
            if (!p.Start())
            {
                return false;
            }
            p.WaitForExit();

            return p.ExitCode == 0;
        }

        private static string GetTraceFileName()
        {
            string fileName = $"UiPathTrace-{Path.ChangeExtension(Path.GetRandomFileName(), ".etl")}";
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop), fileName);
        }
    }
}
