/*
 * Packs a project by running the Studio command-line tool found next to this program with a
 * publish command, and returns that tool's exit code. Arguments are quoted and escaped so paths
 * with spaces, quotes or trailing backslashes reach the tool intact. Both output streams are
 * echoed line by line to the console while the call blocks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using UiPath.CommandLine.Properties;

namespace UiPath.CommandLine
{
    public class StudioCliWrapper : IStudioCliWrapper
    {
        private const string StudioCliExecutable = "UiPath.Studio.CommandLine.exe";

        public int PackProject(string projectFilePath, string destinationFolder, string newVersion)
        {
            string executorFolder = AppDomain.CurrentDomain.BaseDirectory;
            string executorPath = Path.Combine(executorFolder, StudioCliExecutable);

            // Throws InvalidOperationException, without starting anything, if the tool is not in
            // the base directory.
            if (!File.Exists(executorPath))
            {
                throw new InvalidOperationException(Resources.ArgCommand_Pack_StudioCliNotFound);
            }

            string arguments = $@"publish -p ""{EscapeArgument(projectFilePath)}""";

            if (!string.IsNullOrEmpty(destinationFolder))
            {
                // The trailing backslash is dropped, so for example C:\Out\ becomes C:\Out before
                // quoting.
                arguments += $@" -f ""{EscapeArgument(destinationFolder.TrimEnd('\\'))}""";
            }

            if (!string.IsNullOrEmpty(newVersion))
            {
                arguments += $@" -v ""{EscapeArgument(newVersion)}""";
            }

            ProcessStartInfo startInfo = new ProcessStartInfo(executorPath)
            {
                Arguments = arguments,
                WorkingDirectory = executorFolder,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = System.Text.Encoding.UTF8,
                StandardErrorEncoding = System.Text.Encoding.UTF8,
                CreateNoWindow = true,
                UseShellExecute = false
            };

            using (Process process = new Process())
            {
                process.StartInfo = startInfo;

                try
                {
                    process.OutputDataReceived += Process_OutputDataReceived;
                    process.ErrorDataReceived += Process_ErrorDataReceived;

                    process.Start();

                    // Both streams are read asynchronously so neither pipe can fill and stall the
                    // child; the handlers are attached before reading begins so no line is missed.
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();

                    process.WaitForExit();
                    return process.ExitCode;
                }
                finally
                {
                    process.OutputDataReceived -= Process_OutputDataReceived;
                    process.ErrorDataReceived -= Process_ErrorDataReceived;
                }
            }
        }

        /// <summary>
        /// Applies Windows argument quoting rules. Backslashes before a quote are doubled and the
        /// quote is escaped, so a\"b becomes a\\\"b. Trailing backslashes are doubled so they do
        /// not escape the closing quote, so x\ becomes x\\.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            return Regex.Replace(escaped, @"(\\+)$", "$1$1");
        }

        private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            OutputMessage(e.Data);
        }

        private void Process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            OutputMessage(e.Data);
        }

        private void OutputMessage(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                Console.WriteLine(message);
            }
        }
    }
}
