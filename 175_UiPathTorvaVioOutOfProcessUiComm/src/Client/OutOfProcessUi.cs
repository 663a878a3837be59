/*
 * Starts a separate host executable and waits until it signals readiness through a named mutex
 * keyed by a fresh GUID. It then connects a named-pipe WCF proxy to the endpoint built from that
 * same GUID and sends the host the directories of this process's loaded assemblies. CreateInstance
 * runs these steps in order: the proxy is built only after the mutex appears, and
 * InitializeProcess runs before any window can be opened. The Open methods check their arguments,
 * forward the call to the channel, and log any failure before rethrowing it. Disposing asks the
 * host to shut down over the channel before the base class aborts that channel.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using UiPath.TorvaVio.OutOfProcessUi.Common.Interfaces;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.Tracing;
using UiPath.TorvaVio.WPF.Theme;

namespace UiPath.TorvaVio.OutOfProcessUi.Common.Client
{
    internal class OutOfProcessUi : ServiceProxyBase<IOutOfProcessUiService>, IUiStarter
    {
        /// <summary>
        /// Static, so one converter serves the stderr handler of every host process this class
        /// starts.
        /// </summary>
        private static readonly CustomSeparatorMessageConverter s_messageConverter = new CustomSeparatorMessageConverter();
        /// <summary>
        /// Separate from the base class's private flag, so that Shutdown is sent to the host only
        /// once.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Private, so instances come only from CreateInstance, after the host is running. The base
        /// constructor opens the channel at once.
        /// </summary>
        private OutOfProcessUi(string endpointName)
            : base(endpointName)
        {
        }

        /// <summary>
        /// formName is checked on its own; the other arguments go through the shared checks. Unlike
        /// the two station methods, a host fault is rethrown unchanged here, because this operation
        /// declares no fault contract.
        /// </summary>
        public string OpenValidationStationInTemplateManagerMode(string formName,
            string filePath,
            string rawText,
            string serializedDom,
            string serializedTaxonomy,
            string serializedResults,
            ApplicationTheme theme,
            IntPtr ownerWindowHandle)
        {
            Check.NotEmpty(formName, nameof(formName));
            CheckArguments(filePath, rawText, serializedDom, serializedTaxonomy, serializedResults);

            try
            {
                return Channel.OpenValidationStationInTemplateManagerMode(formName, filePath, rawText, serializedDom, serializedTaxonomy, serializedResults, theme, ownerWindowHandle);
            }
            catch (Exception e)
            {
                Trace.TraceError($"Error opening template manager: {e}");
                throw;
            }
        }

        public string OpenValidationStation(string filePath,
            string rawText, 
            string serializedDom, 
            string serializedTaxonomy,
            string serializedResults)
        {
            CheckArguments(filePath, rawText, serializedDom, serializedTaxonomy, serializedResults);

            try
            {
                return Channel.OpenValidationStation(filePath, rawText, serializedDom, serializedTaxonomy, serializedResults);
            }
            catch (FaultException<Exception> e)
            {
                // A FaultException<Exception> carries the host's exception as Detail. The caller
                // gets that exception rather than the wrapper, and gets the wrapper itself only
                // when Detail is null.
                Trace.TraceError($"Error opening validation station: {e.Detail?? e}");
                throw e.Detail?? e; //workaround for https://github.com/Microsoft/dotnet/issues/100
            }
            catch (Exception e)
            {
                Trace.TraceError($"Error opening validation station: {e}");
                throw;
            }
        }

        public string OpenClassificationStation(string filePath,
            string rawText, 
            string serializedDom, 
            string serializedTaxonomy,
            string serializedResults)
        {
            CheckArguments(filePath, rawText, serializedDom, serializedTaxonomy, serializedResults);

            try
            {
                return Channel.OpenClassificationStation(filePath, rawText, serializedDom, serializedTaxonomy, serializedResults);
            }
            catch (FaultException<Exception> e)
            {
                Trace.TraceError($"Error opening classification station: {e.Detail ?? e}");
                throw e.Detail ?? e; //workaround for https://github.com/Microsoft/dotnet/issues/100
            }
            catch (Exception e)
            {
                Trace.TraceError($"Error opening classification station: {e}");
                throw;
            }
        }

        /// <summary>
        /// Nothing is checked here, so a null or empty path goes to the host as given.
        /// </summary>
        public void OpenTaxonomyManager(string taxonomyFileRelativePath)
        {
            try
            {
                Channel.OpenTaxonomyManager(taxonomyFileRelativePath);
            }
            catch (Exception e)
            {
                Trace.TraceError($"Error opening taxonomy manager: {e}");
                throw;
            }
        }

        /// <summary>
        /// Shutdown must travel over the channel before base.Dispose, whose Release aborts that
        /// channel. A finalizer-style call (disposing false) skips the host call entirely.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                Shutdown();
            }
            base.Dispose(disposing);

            _disposed = true;
        }

        /// <summary>
        /// Each failing step throws: FileNotFoundException if the host executable is missing,
        /// TimeoutException if the host never signals, or the rethrown InitializeProcess error.
        /// timeout is in milliseconds and defaults to 30000.
        /// </summary>
        public static OutOfProcessUi CreateInstance(int parentProcessId, int timeout = ServiceConfig.DefaultStartTimeoutMs)
        {
            var hostProcessGuid = StartHostService(parentProcessId, timeout);

            var proxy = new OutOfProcessUi(ServiceConfig.GetServiceHostEndPointAddress(typeof(IOutOfProcessUiService), hostProcessGuid));

            var assemblyPaths = GetNugetFolders(); 

            proxy.InitializeProcess(assemblyPaths);
            return proxy;
        }

        /// <summary>
        /// A timeout of zero or less falls back to the default. The mutex is polled every 10 ms;
        /// the do-while tries at least once, so timeout 100 gives roughly ten attempts. The opened
        /// handle is closed at once because only its existence matters. Any exception is logged and
        /// reported as false.
        /// </summary>
        public static bool WaitForExternalProcess(int timeout, Guid hostProcessGuid)
        {
            if (timeout <= 0)
            {
                timeout = ServiceConfig.DefaultStartTimeoutMs;
            }

            var mutexName = ServiceConfig.GetSyncMutexName(hostProcessGuid);

            try
            {
                var watch = Stopwatch.StartNew();

                do
                {
                    Mutex serviceMutexObj;
                    if (Mutex.TryOpenExisting(mutexName, out serviceMutexObj))
                    {
                        serviceMutexObj.Close();
                        return true;
                    }
                    Thread.Sleep(10);
                } while (watch.ElapsedMilliseconds < timeout);

                return false;
            }
            catch (Exception e)
            {
                Trace.TraceError("Error waiting for external process ({1}): {0}", e, ServiceConfig.GetServiceHostProcess());
                return false;
            }
        }

        /// <summary>
        /// The executable must sit beside this assembly. The host receives the GUID, the UI culture
        /// name and the parent process id as quoted arguments; the GUID later names both the mutex
        /// and the endpoint.
        /// </summary>
        private static Guid StartHostService(int parentProcessId, int timeout)
        {
            var appDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var servicePath = Path.Combine(appDirectory, ServiceConfig.GetServiceHostProcess());

            if (!File.Exists(servicePath))
            {
                var message = @"OutOfProcessUi host service path not found: " + servicePath;
                Trace.TraceError(message);
                throw new FileNotFoundException(message, servicePath);
            }

            var guid = Guid.NewGuid();

            // DefaultThreadCurrentUICulture is null unless the application set it, so "en" is sent
            // in that case.
            var uiCultureName = CultureInfo.DefaultThreadCurrentUICulture != null ? CultureInfo.DefaultThreadCurrentUICulture.Name : "en";

            var processStartInfo = new ProcessStartInfo
            {
                FileName = servicePath,
                WorkingDirectory = Directory.GetCurrentDirectory(),
                Arguments = $"\"{guid}\" \"{uiCultureName}\" \"{parentProcessId}\"",
                RedirectStandardError = true,
                UseShellExecute = false
            };

            var process = new Process
            {
                StartInfo = processStartInfo
            };
            process.ErrorDataReceived += Process_ErrorDataReceived;
            process.Start();
            // Must follow Start; asynchronous reading of the redirected stderr cannot begin before
            // the process exists.
            process.BeginErrorReadLine();
            
            if (!WaitForExternalProcess(timeout, guid))
            {
                var message = $"Error waiting for OutOfProcessUi host service. Timeout: {timeout}";
                Trace.TraceError(message);
                throw new TimeoutException(message);
            }

            return guid;
        }


        /// <summary>
        /// Runs once per stderr line from the host, so host errors land in this process's trace.
        /// </summary>
        private static void Process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            Trace.TraceError(s_messageConverter.ConvertOutput(e.Data));
        }

        /// <summary>
        /// Dynamic assemblies are skipped because they have no file on disk. CodeBase is a file
        /// URI, so it is turned into a local path before its directory is taken, and Distinct
        /// removes repeats by exact string match.
        /// </summary>
        private static string[] GetNugetFolders()
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .Select(a => new Uri(a.CodeBase).LocalPath)
                .Select(Path.GetDirectoryName)
                .Distinct()
                .ToArray();
        }

        /// <summary>
        /// Errors are logged and swallowed so that Dispose can go on to release the channel.
        /// </summary>
        private void Shutdown()
        {
            try
            {
                Channel?.Shutdown();
            }
            catch (Exception e)
            {
                Trace.TraceError("Error closing OutOfProcessUi host process ({1}): {0}", e, ServiceConfig.GetServiceHostProcess());
            }
        }

        private void InitializeProcess(string[] assemblyPaths)
        {
            try
            {
                Channel.InitializeProcess(assemblyPaths);
            }
            catch (Exception e)
            {
                Trace.TraceError($"Error calling InitializeProcess(): {e}");
                throw;
            }
        }

        /// <summary>
        /// Shared by all three station methods; each of the five inputs is checked in turn with
        /// Check.NotEmpty.
        /// </summary>
        private void CheckArguments(string filePath,
            string rawText,
            string serializedDom,
            string serializedTaxonomy,
            string serializedResults)
        {
            Check.NotEmpty(filePath, nameof(filePath));
            Check.NotEmpty(rawText, nameof(rawText));
            Check.NotEmpty(serializedDom, nameof(serializedDom));
            Check.NotEmpty(serializedTaxonomy, nameof(serializedTaxonomy));
            Check.NotEmpty(serializedResults, nameof(serializedResults));
        }
    }
}
