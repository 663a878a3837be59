/*
 * Checks before execution whether more than one Excel instance is running, and if so lets the user
 * decide how to proceed. Process lists the instances, builds a message describing each one, and
 * passes it to the askUser callback. The answer either kills every listed process, or releases
 * their COM references and aborts, or continues unchanged. The instance finder and the process
 * service can be supplied through the second constructor; the first constructor uses the default
 * implementations.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using UiPath.Excel.Properties;
using Environment = System.Environment;


namespace UiPath.Excel.Helpers
{
    internal class ExecutionExcelAnalyzer
    {
        private readonly IExcelInstanceFinder _findService;
        private readonly Func<string, ExecutionExcelAnalyzerActions> _askUser;
        private readonly IProcessService _processService;

        public ExecutionExcelAnalyzer(Func<string, ExecutionExcelAnalyzerActions> askUser)
            :this(new ExcelInstanceFinder(), askUser, new ProcessServiceImplementation())
        {
        }

        public ExecutionExcelAnalyzer(IExcelInstanceFinder findService, Func<string, ExecutionExcelAnalyzerActions> askUser, IProcessService processService)
        {
            _processService = processService ?? throw new ArgumentNullException(nameof(processService));
            _findService = findService ?? throw new ArgumentNullException(nameof(findService));
            _askUser = askUser ?? throw new ArgumentNullException(nameof(askUser));
        }

        public bool Process()
        {
            // ToList reads the instances once, so the message and the chosen action work on the
            // same set.
            var instances = _findService.GetRunningInstances().ToList();
            if (instances.Count > 1)
            {
                var message = GetMessage(instances);

                // Any answer other than ForceClose or AbortExecution falls through and returns
                // true without releasing or killing anything.
                var action = _askUser(message);
                switch (action)
                {
                    case ExecutionExcelAnalyzerActions.ForceClose:
                        {
                            ProcessInstances(instances);
                            return true;
                        }
                    case ExecutionExcelAnalyzerActions.AbortExecution:
                        ReleaseAllComObjects(instances);
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds one line per instance: a label, the pid, a hidden marker when the instance is not
        /// visible, and the comma-joined workbook names. The two action texts follow.
        /// </summary>
        private static string GetMessage(List<ExcelInstanceDetails> instances)
        {
            var nl = Environment.NewLine;
            var message = UiPath_Excel.ExcelToManyInstances + nl + nl;
            var openExcels = instances.Select(t => string.Format("{0}{1} {2}, {3} {4}",
                UiPath_Excel.ExcelInstance, t.Pid, !t.ExcelApp.Visible ? UiPath_Excel.ExcelHidden : string.Empty, UiPath_Excel.ExcelOpenFile, string.Join(",", t.Workbooks.Select(w => w.Name))));
            message += string.Join(nl, openExcels) + nl + nl;
            message += UiPath_Excel.ExcelActionsForceClose + nl;
            message += UiPath_Excel.ExcelActionsManualClose + nl;
            return message;
        }

        private void ProcessInstances(List<ExcelInstanceDetails> instances)
        {
            foreach (var inst in instances)
            {
                KillInstance(inst);
            }
        }

        /// <summary>
        /// An instance without a pid is only logged. The COM object is fully released before the
        /// process is killed, and errors from either step are logged and swallowed so that
        /// ProcessInstances continues with the next instance.
        /// </summary>
        private void KillInstance(ExcelInstanceDetails instance)
        {
            try
            {
                if (instance.Pid.HasValue)
                {
                    if (Marshal.IsComObject(instance.ExcelApp))
                        Marshal.FinalReleaseComObject(instance.ExcelApp);
                    TryKillProcess(instance.Pid.Value);
                }
                else
                {
                    Trace.TraceError("StopOrKillInstance pid has no value.");
                }
            }
            catch (Exception e)
            {
                Trace.TraceError(e.Message);
            }
        }
        
        /// <summary>
        /// FinalReleaseComObject drops every reference the runtime wrapper holds, so ExcelApp must
        /// not be used afterwards.
        /// </summary>
        private void ReleaseAllComObjects(List<ExcelInstanceDetails> instances)
        {
            foreach (var instance in instances)
            {
                if (Marshal.IsComObject(instance.ExcelApp))
                    Marshal.FinalReleaseComObject(instance.ExcelApp);
            }
        }

        private void TryKillProcess(int pid)
        {
            _processService.TryKill(pid);
        }
    }
}
