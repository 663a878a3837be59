/*
 * Runs this process as a one-shot worker driven through named memory-mapped files and mutexes, all
 * keyed by its own process id. Start registers assembly search folders from the command line, then
 * polls a start-render mapping until a request appears. The request JSON names an assembly, class,
 * method and parameter, which are run through invokeProcess while a background task ends the
 * process if the requesting parent exits. The string result, or an empty marker, is written to a
 * result mapping behind a length-and-type header, and then the result mutex is released.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;
using UiPath.Form.Host.Local.Utilities;
using UiPath.OutOfProcessUi.Common;

namespace UiPath.OutOfProcessUi.Host.WCF
{
    public static class MemoryMappedCtrl
    {
        /// <summary>
        /// Runs before any member is used, capturing the process id that every mapping and mutex
        /// name is built from and making sure a WPF Application exists.
        /// </summary>
        static MemoryMappedCtrl()
        {
            _processId = Process.GetCurrentProcess().Id;
            commonConverters = new CommonConverters();
            invokeProcess = new InvokeProcess();
            if (Application.Current == null)
            {
                _currentApplication = new Application();
            }
        }

        /// <summary>
        /// Folders searched by CurrentDomainOnAssemblyResolve; a non-null value marks that
        /// InitializeProcess has already run.
        /// </summary>
        private static string[] _assemblyPaths;
        private static readonly Application _currentApplication;
        private static int _processId;
        /// <summary>
        /// Set once a request has been handled or has failed, which ends the polling loop in
        /// StartProcess.
        /// </summary>
        private static bool _isFormClosed { get; set; } = false;

        private static CommonConverters commonConverters;
        /// <summary>
        /// Public and assignable; the static constructor sets it to an InvokeProcess.
        /// </summary>
        public static IInvokeProcess invokeProcess;

        public static void Start(string[] args)
        {
            // The first three arguments are skipped, so with five arguments args[3] and args[4]
            // become dlls[0] and dlls[1].
            string[] dlls = new string[args.Length - 3];
            for (int i = 3; i < args.Length; i++)
                dlls[i - 3] = args[i];

            InitializeProcess(dlls);
            Thread.Sleep(2000);
            string response = StartProcess();

            Mutex mutex = ServiceConfig.GetMutex(string.Format(ServiceConfig.PipeFormResult, _processId) + ServiceConfig.MutexPostfix);
            // The result mapping has a fixed capacity of 10,000,000 bytes, so the 9-byte header
            // plus the payload must fit inside it.
            MemoryMappedViewAccessor accessor = MemoryMappedFile.CreateOrOpen(string.Format(ServiceConfig.PipeFormResult, _processId), 10000000L).CreateViewAccessor();
            int position = 0;
            // Layout is an 8-byte Int64 payload length at offset 0, a 1-byte type marker at offset
            // 8, then the payload from offset 9; an empty response writes length 0 and
            // FormClosedOutside with no payload.
            if (string.IsNullOrEmpty(response))
            {
                accessor.Write(position, Convert.ToInt64(0));
                position += 8;
                accessor.Write(position, Convert.ToByte(DataPipeNotedType.FormClosedOutside));
            }
            else
            {
                byte[] buffer = commonConverters.ObjectToByteArray(response);
                accessor.Write(position, Convert.ToInt64(buffer.Length));
                position += 8;
                accessor.Write(position, Convert.ToByte(DataPipeNotedType.ResultData));
                position += 1;
                accessor.WriteArray(position, buffer, 0, buffer.Length);
            }
            // Released only after the header and payload are fully written.
            mutex.ReleaseMutex();
        }

        private static string StartProcess()
        {
            var response = string.Empty;
            // Polls once per second; each pass either returns empty because no request is ready or
            // handles one request and sets _isFormClosed, so the returned response comes from the
            // last pass.
            do
            {
                response = WaitForRenderStartup();
                Thread.Sleep(1000);
            } while (!_isFormClosed);
            return response;
        }

        private static string WaitForRenderStartup()
        {
            Mutex mutex = ServiceConfig.GetMutex(string.Format(ServiceConfig.PipeStartFormRender, _processId) + ServiceConfig.MutexPostfix);
            try
            {
                // OpenExisting throws FileNotFoundException while the start-render mapping does
                // not exist yet; that case is caught below and treated as nothing to do on this
                // pass.
                string parameterJson = ReadString(string.Format(ServiceConfig.PipeStartFormRender, _processId));
                if (string.IsNullOrEmpty(parameterJson))
                {
                    mutex.ReleaseMutex();
                    return string.Empty;
                }
                // The mutex is released as soon as the mapping has been read, so the possibly long
                // invocation below runs without holding it.
                mutex.ReleaseMutex();
                // The request must carry the parent process id, assembly path, class name, method
                // name and parameter keys; a missing key throws KeyNotFoundException, which the
                // general catch logs and rethrows.
                Dictionary<string, string> parameterDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(parameterJson);
                int parentProcessId = Convert.ToInt32(parameterDictionary[ServiceConfig.ParentProcessId]);
                // Watches the parent in the background so the invocation below is not blocked.
                Task.Run(() => CheckIfParentProcessRunning(parentProcessId));
                var response = invokeProcess.InvokeMethodOutOfProcess(parameterDictionary[ServiceConfig.AssemblyPath],
                    parameterDictionary[ServiceConfig.FullyQualifiedClassName],
                    parameterDictionary[ServiceConfig.MethodName],
                    parameterDictionary[ServiceConfig.ParameterJson]
                );
                _isFormClosed = true;
                return response;
            }
            catch (FileNotFoundException)
            {
                mutex.ReleaseMutex();
                return string.Empty;
            }
            catch (Exception e)
            {
                // Any other failure stops the polling loop and propagates out of Start, so no
                // result is written.
                Trace.TraceError("GetFormData Exception: " + e.Message);
                _isFormClosed = true;
                throw;
            }
            
        }
        /// <summary>
        /// Blocks until the given process exits, then ends this whole process with exit code 0; if
        /// that process is already gone, GetProcessById throws and the error is logged and rethrown
        /// inside the task.
        /// </summary>
        private static void CheckIfParentProcessRunning(int processId)
        {
            try
            {
                Process currentProcess = Process.GetProcessById(processId);
                currentProcess.WaitForExit();
                Environment.Exit(0);
            }
            catch
            {
                Trace.TraceError(string.Format("Realtime Form Exception: Form Parent Closed automatically with process id {0}", processId));
                throw;
            }
        }
        private static void InitializeProcess(string[] nugetPaths)
        {
            if (_assemblyPaths != null)
            {
                var info = "InitializeProcess() should be called only once, right at the beginning";
                Trace.TraceError(info);
                throw new InvalidOperationException(info);
            }

            _assemblyPaths = nugetPaths;
            // The handler is consulted only for assemblies the runtime cannot locate on its own.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainOnAssemblyResolve;
        }

        private static Assembly CurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                // try resolve from in-folder
                AssemblyName assemblyName = Array.Find(Assembly.GetExecutingAssembly().GetReferencedAssemblies(), a => string.Equals(a.Name, args.Name));

                if (assemblyName != null)
                {
                    return Assembly.LoadFrom(assemblyName.CodeBase);
                }

                // try resolve from nuget
                foreach (string _assemblyPath in _assemblyPaths)
                {
                    // The file name is the text before the first comma of the display name, so a
                    // name of the form "Foo, Version=..." looks for Foo.dll in each folder; a name
                    // with no comma makes Substring throw, and the catch returns null.
                    string dll = Path.Combine(_assemblyPath, args.Name.Substring(0, args.Name.IndexOf(",")) + ".dll");

                    if (!string.IsNullOrEmpty(dll) && File.Exists(dll))
                    {
                        return Assembly.LoadFrom(dll);
                    }
                }

                // Returning null tells the runtime this handler could not supply the assembly.
                Trace.TraceError("Failed to load assembly: {0}.", args.Name);

                return null;
            }
            catch (Exception e)
            {
                Trace.TraceError("Failed to load assembly: {0}. {1}", args.Name, e);

                return null;
            }
        }

        /// <summary>
        /// An empty buffer yields an empty string, and a deserialized null yields null.
        /// </summary>
        private static string ReadString(string fileName)
        {
            byte[] buff = ReadMMFAllBytes(fileName);
            string result = string.Empty;
            if (buff.Length > 0)
            {
                result = commonConverters.ByteArrayToObject(buff)?.ToString();
            }

            return result;
        }

        private static byte[] ReadMMFAllBytes(string fileName)
        {
            using (var mmf = MemoryMappedFile.OpenExisting(fileName))
            {
                using (var dataStream = mmf.CreateViewStream())
                using (var readbinary = new BinaryReader(dataStream))
                {
                    // Reads as many bytes as the view stream reports, the whole view rather than a
                    // stored length.
                    return (readbinary.ReadBytes((int)dataStream.Length));
                }
            }
        }
    }
}
