/*
 * Runs a form in this process on behalf of a parent process. Start watches the parent, registers a
 * resolver that finds dependent assemblies in the given NuGet folders, switches to the working
 * directory and renders the form. The rendering result is then pushed as a form-closed message
 * through the FormServer singleton, and the logs are exported. The static constructor prepares
 * shared state, such as the process id and the InvokeProcess instance, before any of this runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Form;
using UiPath.Form.ActivityLibrary;
using UiPath.Form.ActivityLibrary.Contracts;
using UiPath.Form.Host.Local;
using UiPath.Form.Host.Local.Utilities;

namespace UiPath.OutOfProcessUi.ServerHost
{
    public static class MemoryMappedCtrl
    {
        #region Structures

        //NuGet Paths
        private static string[] _assemblyPaths;

        #endregion

        #region Private Fields

        private static ManualResetEvent _manualResetEvent;
        private static readonly Application _currentApplication;
        private static int _processId;
        private static FormServer _formServer;
        private static bool _isFormClosed { get; set; }
        private static CommonConverters commonConverters;
        public static IInvokeProcess invokeProcess;

        #endregion

        #region CTOR

        static MemoryMappedCtrl()
        {
            _processId = Process.GetCurrentProcess().Id;
            commonConverters = new CommonConverters();
            // Constructing InvokeProcess creates a WPF Application when none exists, so
            // Application.Current is set from here on.
            invokeProcess = new InvokeProcess();
            _manualResetEvent = new ManualResetEvent(false);
            _formServer = null;

            if (Application.Current == null)
            {
                _currentApplication = new Application();
            }
        }

        #endregion

        #region Public Methods

        public static void Start(string parentProcessId, string nugetFoldersStr, string workingDir)
        {
            if (!string.IsNullOrEmpty(parentProcessId))
            {
                // monitor that the parent process is running else form window will stay in memory
                Task.Run(() => CheckIfParentProcessRunning(Convert.ToInt32(parentProcessId)));
            }

            // each assembly we may need to load as we run the form
            InitializeProcess(nugetFoldersStr.Split(';'));

            // The working directory is set before rendering, so an empty folder entry, as in
            // "a;;b", makes Path.Combine yield the bare file name, which is then looked up
            // relative to that directory.
            try
            {
                // we don't want to inherit parent cwd, nor interfere with parent cwd!
                Directory.SetCurrentDirectory(workingDir);
                StartProcess();
            }
            catch (Exception ex)
            {
                // Failures from setting the directory or rendering are shown to the user instead
                // of propagating, so Start returns normally.
                MessageBox.Show("An error occurred with the form window " + Environment.NewLine + Environment.NewLine + ex.ToString());
            }
        }

        internal static void StartProcess()
        {
            ConLog.Init("OutOfProc");
            _formServer = FormServer.Instance;

            // The rendering result becomes the Data of the closing message pushed below.
            var responseJson = WaitForRenderStartup();

            ConLog.Write("Out Of Proc NP- Form Closed. Pushing results to Client");
            _formServer.PushMessage(new FormRealTimeDataModel { IsFormClosed = true, Data = responseJson });
            ConLog.ExportLogs();
            System.Threading.Thread.Sleep(2000);
            ConLog.Write("Out Of Proc NP- Form Closed. Pushed. Exporting Logs");
        }

        #endregion

        #region Private methods

        private static string WaitForRenderStartup()
        {
            try
            {   
                var renderFormOutOfProcResponse = new FormLibrary().RenderFormOutOfProc();
                return renderFormOutOfProcResponse;
            }
            catch (Exception ex)
            {
                Trace.TraceError("GetFormData Exception: " + ex.Message);
                // Rethrown after tracing, so the exception reaches Start's catch and is shown in a
                // message box.
                throw;
            }
        }

        private static void CheckIfParentProcessRunning(int processId)
        {
            try
            {
                // GetProcessById throws ArgumentException when no process has that id, which lands
                // in the catch below.
                var parentProcess = Process.GetProcessById(processId);
                parentProcess.WaitForExit();
                // Ends this process with exit code 0 as soon as the parent exits, even if the form
                // is still open.
                Environment.Exit(0);
            }
            catch
            {
                Trace.TraceError("Realtime Form Exception: Form Parent Closed automatically with process id {0}", processId);
                // This runs inside the Task.Run task started by Start, so the rethrow faults that
                // task rather than the main thread.
                throw;
            }
        }

        #endregion

        #region Process Management

        private static void InitializeProcess(string[] nugetPaths)
        {
            if (_assemblyPaths != null)
            {
                const string error = "InitializeProcess() should be called only once, right at the beginning";
                Trace.TraceError(error);
                throw new InvalidOperationException(error);
            }

            _assemblyPaths = nugetPaths;
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainOnAssemblyResolve;
        }
        private static Assembly CurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                // Compares each reference's simple name with the full requested name, so this
                // matches only a request with no version or culture, such as "Foo".
                var assemblyReference = Array.Find(Assembly.GetExecutingAssembly().
                    GetReferencedAssemblies(),
                    a => string.Equals(a.Name, args.Name));
                if (assemblyReference != null)
                {
                    return Assembly.LoadFrom(assemblyReference.CodeBase);
                }

                foreach (string assemblyPath in _assemblyPaths)
                {
                    string assemblyFilePath = Path.Combine(assemblyPath, args.Name.Substring(0, args.Name.IndexOf(",")) + ".dll");
                    if (!string.IsNullOrEmpty(assemblyFilePath) && File.Exists(assemblyFilePath))
                    {
                        return Assembly.LoadFrom(assemblyFilePath);
                    }
                }

                Trace.TraceError("Failed to load assembly: {0}.", args.Name);
                return null;
            }
            catch (Exception ex)
            {
                Trace.TraceError("Failed to load assembly: {0}. {1}", args.Name, ex);
                return null;
            }
        }
        #endregion
    }
}
