/*
 * Starts the form host executable as a hidden child process and wraps it in a
 * MemoryMappedFormClient. The host is found beside this assembly, and it receives this process's
 * id, the extra lookup folders and the current directory as quoted arguments. The returned client
 * then talks to that host over the pipe named from the child's process id.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UiPath.OutOfProcessUi.Common.Interface;

namespace UiPath.OutOfProcessUi.Common.Client
{
    public class OutOfProcessUiClient : IOutOfProcessUiClient
    {
        private bool _disposed;

        public int ProcessId { get; set; }

        /// <summary>
        /// The child's Id becomes the client's ProcessId and so decides which pipe it connects to.
        /// </summary>
        public static IOutOfProcessFormClient CreateFormClientInstance(string[] additionalLookupFolders)
        {
            return new MemoryMappedFormClient(StartHostService(2000, additionalLookupFolders));

        }

        public void Dispose()
        {
        }


        private static Process StartHostService(int timeout, string[] additionalLookupFolders)
        {
            // A folder path containing \lib\net is rewritten to the matching \bin\net path, where
            // the host executable is expected.
            var assemblyFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location).Replace("\\lib\\net", "\\bin\\net");

            var hostServicePath = Path.Combine(assemblyFolder, ServiceConfig.GetServiceHostProcess());
            // Fails early with FileNotFoundException instead of letting Process.Start fail later.
            if (!File.Exists(hostServicePath))
            {
                var errorMessage = @"OutOfProcessUi host service path not found: " + hostServicePath;
                Trace.TraceError(errorMessage);
                throw new FileNotFoundException(errorMessage, hostServicePath);
            }

            // For folders "a" and "b" this yields "a;b"; an empty array gives an empty argument,
            // and a null array makes string.Join throw.
            var additionalLookupFolderString = string.Join(";", additionalLookupFolders);
            var currentDirecory = Directory.GetCurrentDirectory();

            var processStartInfo = new ProcessStartInfo
            {
                FileName = hostServicePath,
                WorkingDirectory = assemblyFolder,
                Arguments =
                    $"\"{Process.GetCurrentProcess().Id}\" \"{additionalLookupFolderString}\" \"{currentDirecory}\"",
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden
            };
            // AutoFlush makes every trace line go out as it is written, and the explicit Flush
            // pushes out any earlier buffered output.
            Trace.AutoFlush = true;

            Trace.TraceInformation(processStartInfo.FileName);
            Trace.TraceInformation(processStartInfo.WorkingDirectory);
            Trace.TraceInformation(processStartInfo.Arguments);
            Trace.Flush();

            var runningHostProcess = new Process {StartInfo = processStartInfo};
            runningHostProcess.Start();
            // Reads the redirected error stream asynchronously so the child can't stall on a full
            // stderr buffer.
            runningHostProcess.BeginErrorReadLine();
            return runningHostProcess;
        }

        /// <summary>
        /// Callers always get NotSupportedException from this client.
        /// </summary>
        public string InvokeMethodOutOfProcess(string assemblyPath, string fullyQualifiedClassName, string methodName, string parameterJson)
        {
            throw new NotSupportedException();
        }
    }
}
