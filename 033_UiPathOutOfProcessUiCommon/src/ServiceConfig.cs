/*
 * Holds the shared names, templates and limits that both the client and the host process use to
 * find each other, plus a helper that acquires a named mutex. Pipe and endpoint names are format
 * templates filled with a process id, so both sides must build them from the same id. GetMutex
 * hands back a mutex the caller already owns, and the caller must release it.
 */
using System;
using System.Globalization;
using System.IO.MemoryMappedFiles;
using System.Threading;

namespace UiPath.OutOfProcessUi.Common
{
    public static class ServiceConfig
    {
        /// <summary>
        /// The largest TimeSpan, so a wait using it effectively never times out.
        /// </summary>
        public static readonly TimeSpan CommunicationTimeout = TimeSpan.MaxValue;

        private const string ServiceHostEndpointAddressPrefix = @"net.pipe://localhost/UiPath.OutOfProcessUi.ServerHost/BrokerService_{0}_{1}";
        private const string SyncMutexPrefix = "UiPath.Generic_OutOfProcessUi_BrokerService_Mutex_";
        private const string ServiceHostProcess = @"UiPath.OutOfProcessUi.ServerHost.exe";

        public const int DefaultStartTimeoutMs = 30000;
        public const int DefaultMemoryMappedStartTimeoutMs = 2000;
        public const int ArgumentStartingPositionForNugetDependencies = 4;
        public const int DefaultPipeFileSize = 500000;
        public static int MaxReceivedMessageSize => Int32.MaxValue;

        public static string GetServiceHostProcess() => ServiceHostProcess;

        public static string GetSyncMutexName(int processId) => SyncMutexPrefix + processId;

        /// <summary>
        /// Fills the endpoint template with the contract type's short name first and the process id
        /// second.
        /// </summary>
        public static string GetServiceHostEndPointAddress(Type contractType,
            int processId) =>
            string.Format(CultureInfo.CurrentCulture,
                ServiceHostEndpointAddressPrefix,
                contractType.Name,
                processId);

        public static MemoryMappedFileRights GetMappedFileRights() => MemoryMappedFileRights.ReadWriteExecute;

        /// <summary>
        /// Returns the named mutex already owned by the calling thread; the caller must release it.
        /// An existing mutex is opened and then waited on.
        /// </summary>
        public static Mutex GetMutex(string mutexName)
        {
            Mutex mutex;
            if (Mutex.TryOpenExisting(mutexName, out mutex))
                mutex.WaitOne();
            else
            {
                // Requests initial ownership; if another process created the mutex first,
                // createdNew is false and ownership is not granted, so the thread waits for it.
                mutex = new Mutex(true, mutexName, out var createdNew);
                if (!createdNew)
                    mutex.WaitOne();
            }
            return mutex;
        }

        public static string RenderFormDefaultName = "RenderForm";
        public static string DesignFormDefaultName = "DesignForm";
        public static string MemoryMappedDefaultName = "MemoryMapped";
        public static string AssemblyPath = "AssemblyPath";
        public static string FullyQualifiedClassName = "FullyQualifiedClassName";
        public static string MethodName = "MethodName";
        public static string ParameterJson = "ParameterJson";
        public static string ParentProcessId = "ParentProcessId";
        /// <summary>
        /// Filled with the host process id; the client connects to the pipe of this name.
        /// </summary>
        public static string NamedPipeFormName = "UiPath_Forms_NamedPipes_{0}";
        public static string NamedPipeFormProcessName = "UiPath_Form_Process_NamedPipes_{0}";
        public static string PipeFormResult = "formResult_{0}";
        public static string PipeFormInput = "formInput_{0}";
        public static string PipeFormInputCheck = "formInput_check_{0}";
        public static string PipeFormOutput = "formOutput_{0}";
        public static string PipeFormOutputCheck = "formOutput_check_{0}";
        public static string PipeStartFormRender = "startFormRender_{0}";
        public static string PipeStartFormDesign = "startFormDesign_{0}";
        public static string MutexPostfix = "_mutex";
    }
}
