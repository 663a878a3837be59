/*
 * Hosts user-interface code out of process as a single WCF service instance that answers
 * concurrent calls. The caller must first call InitializeProcess with the package folders and the
 * Studio process id. That call hooks assembly resolution so that later calls can find dependencies
 * in those folders. InvokeMethodOutOfProcess loads an assembly by path and creates the requested
 * type. It then runs the named async method on the WPF dispatcher and blocks until that method
 * yields its string result, passing the Studio main window handle as the parent. Shutdown ends the
 * process after a short delay.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.OutOfProcessUi.Common.Interface;
using Application = System.Windows.Application;

namespace UiPath.OutOfProcessUi.Common.Server
{
    /// <summary>
    /// Single instance with Multiple concurrency means one object serves all calls in parallel, so
    /// _assemblyPaths and _studioProcessId are shared by every call.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class OutOfProcessUiService : IOutOfProcessUiService, IUiStarter, IProcessControl
    {
        private string[] _assemblyPaths;
        private int _studioProcessId;
        private readonly Application _currentApplication;

        public OutOfProcessUiService()
        {
            // Accessing Application.Current from a WCF service will result in a NullReferenceException
            // when accessing Application.Current.Dispatcher. To avoid the problem, create an instance
            // of the Application class in the OutOfProcessUiService constructor. This will cause a call
            // to Application.Current to return a non-null value.

            if (Application.Current == null)
            {
                _currentApplication = new Application();
            }
        }

        /// <summary>
        /// Loads the given assembly, creates the given type and awaits the given method on the UI dispatcher.
        /// </summary>
        /// <param name="assemblyPath"></param>
        /// <param name="fullyQualifiedClassName">e.g. UiPath.Form.Activities.FormHostInvoker</param>
        /// <param name="methodName"></param>
        /// <param name="parameterJson"></param>
        /// <returns></returns>
        public string InvokeMethodOutOfProcess(string assemblyPath, string fullyQualifiedClassName, string methodName, string parameterJson)
        {
            // Process.GetProcessById throws if no process has that id. MainWindowHandle is zero
            // when the process has no main window.
            var parentWindowHandle = GetStudioWindowHandle();
            string returnValue = string.Empty;
            var assembly = Assembly.LoadFile(assemblyPath);
            var type = assembly.GetType(fullyQualifiedClassName);
            // The type must have a public parameterless constructor, because
            // Activator.CreateInstance is called with no arguments.
            var obj = Activator.CreateInstance(type);
            // The target method must accept (IntPtr, string) and return Task<string>. InvokeAsync
            // yields a task of the lambda's task. Unwrap flattens it, so Wait blocks this WCF
            // thread until the awaited method completes, and it rethrows that method's failure as
            // an AggregateException.
            Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                returnValue = await (Task<string>)type.GetMethod(methodName).Invoke(obj, new object[] { parentWindowHandle, parameterJson });
            }).Task.Unwrap().Wait();
            return returnValue;
        }

        public virtual void Shutdown()
        {
            // Task.Run lets Shutdown return to the caller at once. The process exits with code 0
            // about two seconds later.
            Task.Run(() =>
            {
                Thread.Sleep(2000);
                System.Environment.Exit(0);
            });
        }

        public void InitializeProcess(string[] nugetPaths, int studioProcessId)
        {
            // A non-null _assemblyPaths marks the process as already initialized, so a second call
            // is logged and rejected.
            if (_assemblyPaths != null)
            {
                var errorMsg = "InitializeProcess() should be called only once, right at the beginning";
                Trace.TraceError(errorMsg);
                throw new InvalidOperationException(errorMsg);
            }

            _studioProcessId = studioProcessId;
            _assemblyPaths = nugetPaths;
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainOnAssemblyResolve;
        }

        private IntPtr GetStudioWindowHandle()
        {
            var parentProcess = Process.GetProcessById(_studioProcessId);

            return parentProcess.MainWindowHandle;
        }

        private Assembly CurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                // First tries this assembly's own references. It compares each reference's simple
                // Name with args.Name exactly as given and loads the match from its CodeBase.
                var referencedAssemblies = Assembly.GetExecutingAssembly().GetReferencedAssemblies();
                var assemblyName = Array.Find(referencedAssemblies, a => a.Name == args.Name);
                if (assemblyName != null)
                {
                    return Assembly.LoadFrom(assemblyName.CodeBase);
                }

                foreach (var assemblyPath in _assemblyPaths)
                {
                    var assembly = Path.Combine(assemblyPath, args.Name.Substring(0, args.Name.IndexOf(",")) + ".dll");
                    if (string.IsNullOrEmpty(assembly) == false && File.Exists(assembly))
                    {
                        return Assembly.LoadFrom(assembly);
                    }
                }

                Trace.TraceError("Failed to load assembly: {0}.", args.Name);
                return null;
            }
            catch (Exception ex)
            {
                // Returning null instead of rethrowing lets the runtime report its own assembly
                // load failure.
                Trace.TraceError("Failed to load assembly: {0}. {1}", args.Name, ex);
                return null;
            }
        }
    }
}
