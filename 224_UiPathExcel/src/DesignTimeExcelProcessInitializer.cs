/*
 * Coordinates design-time Excel instances for two uses: loading autocomplete options, which may
 * open hidden helper instances, and indicating in Excel, which needs a fresh instance. Helper
 * process IDs arrive through ExcelProcessCreated and ExcelProcessEnded and are kept in a list
 * guarded by its own lock. An indicate-in-Excel open first blocks new option loads and waits on
 * the shared static lock for any load in progress. It then kills every recorded helper, opens a
 * new instance through the factory, and re-enables option loads. All actual opening and attaching
 * is delegated to the injected factory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Office.Interop.Excel;
using UiPath.Excel.Helpers;

namespace UiPath.Excel
{
    internal class DesignTimeExcelProcessInitializer : IDesignTimeExcelProcessInitializer, ISignalExcelProcessEvents
    {
        private readonly List<int> _excelProcessIds = new List<int>();
        private readonly object _syncExcelProcessIds = new object();
        private readonly IDesignTimeExcelWrapperFactory _excelWrapperFactory;
        private readonly Action<int> _killProcessAction;
        /// <summary>
        /// Static lock held for the whole of an options load, so an indicate-in-Excel open can wait
        /// on it.
        /// </summary>
        private static readonly object _syncExcelProcessInitialization;
        /// <summary>
        /// Set to false during an indicate-in-Excel open, so that options loads return null instead
        /// of starting helpers.
        /// </summary>
        private bool _allowLoadOptionsProcess = true;

        /// <summary>
        /// Runs once per AppDomain, creating the lock and the Instance singleton.
        /// </summary>
        static DesignTimeExcelProcessInitializer()
        {
            _syncExcelProcessInitialization = new object();
            Instance = new DesignTimeExcelProcessInitializer();
        }

        private DesignTimeExcelProcessInitializer()
            : this(DesignTimeExcelWrapperFactory.Instance, KillProcess)
        {
        }

        /// <summary>
        /// Lets callers supply the factory and the kill action; the private constructor passes the
        /// real factory and KillProcess.
        /// </summary>
        internal DesignTimeExcelProcessInitializer(IDesignTimeExcelWrapperFactory designTimeExcelWrapperFactory, Action<int> killProcessAction)
        {
            _excelWrapperFactory = designTimeExcelWrapperFactory;
            _killProcessAction = killProcessAction;
        }

        public static IDesignTimeExcelProcessInitializer Instance { get; }

        public IDesignTimeExcelWrapper AutoCompleteAttachOnly(WorkbookArguments workbookArguments, ExcelStartOptions options)
        {
            return _excelWrapperFactory.AutoCompleteAttachOnly(workbookArguments, options);
        }

        public IDesignTimeExcelWrapper OpenOrAttachExcelForAutoCompleteOptions(
            WorkbookArguments workbookArguments,
            ExcelStartOptions options)
        {
            lock (_syncExcelProcessInitialization)
            {
                if (!_allowLoadOptionsProcess)
                {
                    return null;
                }

                // Passes this instance as the ISignalExcelProcessEvents sink, the interface whose
                // ExcelProcessCreated and ExcelProcessEnded keep the ID list.
                return _excelWrapperFactory.AutoCompleteAttachOrCreateHidden(workbookArguments, options, this);
            }
        }

        public IDesignTimeExcelWrapper OpenOrAttachExcelForIndicateInExcel(WorkbookArguments workbookArguments, ExcelStartOptions options)
        {
            // Stops new options loads first, then waits for a running one to finish, so no helper
            // process is added after the list is taken below.
            _allowLoadOptionsProcess = false;

            // waits for a running options load to finish
            lock (_syncExcelProcessInitialization)
            {
            }

            // Copies and then empties the list under its lock, so the kills below run without
            // holding it.
            int[] excelProcessIds;
            lock (_syncExcelProcessIds)
            {
                excelProcessIds = _excelProcessIds.ToArray();
                _excelProcessIds.Clear();
            }

            TryKillExistingProcesses(excelProcessIds);

            var designTimeExcelWrapper = _excelWrapperFactory.AutoCompleteAttachOrCreateNew(workbookArguments, options);
            // Option loads are re-enabled only after the new instance has been returned by the
            // factory.
            _allowLoadOptionsProcess = true;
            return designTimeExcelWrapper;
        }

        public bool IsExcelFileOpened(string excelFile)
        {
            return _excelWrapperFactory.IsExcelFileOpened(excelFile);
        }


        public void ExcelProcessEnded(int processId)
        {
            lock (_syncExcelProcessIds)
            {
                // List.Remove does nothing for an ID that is not present, for example one already
                // cleared by an indicate-in-Excel open.
                _excelProcessIds.Remove(processId);
            }
        }

        public void ExcelProcessCreated(int processId)
        {
            lock (_syncExcelProcessIds)
            {
                // Duplicate IDs are kept; Remove drops only the first matching entry.
                _excelProcessIds.Add(processId);
            }
        }

        private void TryKillExistingProcesses(IEnumerable<int> processIds)
        {
            foreach (var processId in processIds)
            {
                _killProcessAction(processId);
            }
        }

        private static void KillProcess(int processId)
        {
            try
            {
                // Any exception, such as an ID that no longer names a running process, is
                // swallowed, so TryKillExistingProcesses goes on to the next ID.
                Process.GetProcessById(processId)?.Kill();
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
