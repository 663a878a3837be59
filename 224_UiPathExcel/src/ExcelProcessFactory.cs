/*
 * Builds an IExcelProcess from a process mode and start options. AttendedUser and AlwaysCreateNew
 * resolve the Excel COM application at once. All other modes return a process that resolves an
 * application later, per file path, through a local delegate. Both kinds share a filter delegate
 * that settles attach conflicts through the attach analyzer. ExcelProcessOptions carries the
 * settings that both local functions capture from GetProcess.
 */
using System;
using UiPath.Excel;
using UiPath.Excel.Properties;
using UiPath.Excel.Helpers;
using UiPath.Excel.Helpers.ComApp;
using UiPath.Excel.Helpers.ExcelAttach;

namespace UiPath.Excel
{
    /// <summary>
    /// Value-type bundle of the settings GetProcess branches on and passes to each ExcelProcess it
    /// builds.
    /// </summary>
    internal struct ExcelProcessOptions
    {
        public ExistingExcelProcessAction ExistingExcelProcessAction { get; set; }

        public ExcelProcessMode ExcelProcessMode { get; set; }
        public ExcelFileConflictResolution ExcelFileConflictResolution { get; set; }
        public MacroSetting MacroSettings { get; set; }
        public bool DisplayAlerts { get; set; }
        public bool Visible { get; set; }
    }

    internal class ExcelProcessFactory : IExcelProcessFactory
    {
        private readonly IBeforeExcelExecutionAnalyzer _excelExecutionAnalyzer;
        private readonly IExcelAttachAnalyzer _excelAttachAnalyzer;
        private readonly IExcelComAppManager _comAppManager;
        private readonly IProcessService _processService;

        public ExcelProcessFactory(IBeforeExcelExecutionAnalyzer excelExecutionAnalyzer, IExcelAttachAnalyzer excelAttachAnalyzer, IExcelComAppManager comAppManager, IProcessService processService)
        {
           _excelExecutionAnalyzer = excelExecutionAnalyzer;
           _excelAttachAnalyzer = excelAttachAnalyzer;
           _comAppManager = comAppManager;
            _processService = processService;
        }
        /// <summary>
        /// The default constructor wires the concrete analyzers, the process service and the shared
        /// non-disposing COM app manager instance.
        /// </summary>
        public ExcelProcessFactory():this(new BeforeExcelExecutionAnalyzer(), new ExcelAttachAnalyzer(), ExcelMultiComAppManager.InstanceNoDispose, new ProcessServiceImplementation())
        {
           
        }

        public IExcelProcess GetProcess(ExcelStartOptions excelStartOptions, ExcelProcessOptions excelProcessOptions)
        {
            // ForceKill ends every process named EXCEL before any start or attach, and is skipped
            // when no process service was injected.
            if (excelProcessOptions.ExistingExcelProcessAction == ExistingExcelProcessAction.ForceKill && _processService != null)
            {
                _processService.KillAllByName("EXCEL");
            }

            switch (excelProcessOptions.ExcelProcessMode)
            {
                case ExcelProcessMode.AttendedUser:
                    // In attended mode the factory returns null instead of a process when the
                    // analyzer reports that more than one Excel process is running.
                    if (!_excelExecutionAnalyzer.EnsureOnlyOneProcessIsRunning())
                    {
                        return null;
                    }
                    // Starts or attaches right away, and passes on whether the application already
                    // had the document open.
                    var excelProcessAttended = new ExcelProcess(_comAppManager.StartOrAttach(ComAppOptions.None, excelStartOptions, out var isDocumentOpen), isDocumentOpen, ProcessFilterFunction, excelProcessOptions);
                    excelProcessAttended.Visible = excelProcessOptions.Visible;
                    return excelProcessAttended;
                case ExcelProcessMode.AlwaysCreateNew:
                    // Always starts a fresh application, so the document-open flag is false.
                    var excelProcessNew = new ExcelProcess(_comAppManager.StartNewApplication(ComAppOptions.None, excelStartOptions), false, ProcessFilterFunction, excelProcessOptions);
                    excelProcessNew.Visible = excelProcessOptions.Visible;
                    return excelProcessNew;
            }

            // Other modes defer the choice of application: the ExcelProcess gets a resolver it
            // calls with a file path later.
            ExcelProcess process = null;
            switch (excelProcessOptions.ExcelProcessMode)
            {
                case ExcelProcessMode.OnlyIfExists:
                    // OnlyIfExists makes the resolver throw when no running instance has the file
                    // open; every other mode falls back to starting or attaching.
                    process = new ExcelProcess(
                        filePath => ReuseIfExistsOrOpenInNewProcessForFile(filePath, onlyIfExists: true), excelProcessOptions);
                    break;
                default:
                    process = new ExcelProcess(
                        filePath => ReuseIfExistsOrOpenInNewProcessForFile(filePath, onlyIfExists: false), excelProcessOptions);
                    break;
            }
            process.Visible = excelProcessOptions.Visible;
            return process;


            // Decides whether a process holding filePath may be used. It answers true when there
            // is no attach analyzer. Otherwise it lets the analyzer settle the conflict, always
            // prompting the user in attended mode whatever resolution was configured.
            bool ProcessFilterFunction(string filePath, int processId)
            {
                if (_excelAttachAnalyzer == null)
                {
                    return true;
                }

                var conflictResolution = excelProcessOptions.ExcelFileConflictResolution;
                if (excelProcessOptions.ExcelProcessMode == ExcelProcessMode.AttendedUser)
                {
                    conflictResolution = ExcelFileConflictResolution.PromptUser;
                }

                return _excelAttachAnalyzer.SolveConflicts(filePath, processId, conflictResolution);
            }


            // Returns the application together with whether it was already running. Without an
            // analyzer it cannot look up instances by document, so it starts or attaches directly.
            Tuple<ExcelComAppWrapper, bool> ReuseIfExistsOrOpenInNewProcessForFile(string filePath, bool onlyIfExists)
            {
                ExcelComAppWrapper appWrapper = null;
                var isRunning = false;
                if (_excelAttachAnalyzer == null)
                {
                    appWrapper = _comAppManager.StartOrAttach(ComAppOptions.None, excelStartOptions, out isRunning);
                }
                else
                {
                    appWrapper = ReuseIfExistsOrOpenInNewProcess(excelStartOptions, filePath, onlyIfExists, out isRunning);
                }

                return new Tuple<ExcelComAppWrapper, bool>(appWrapper, isRunning);
            }
        }

        /// <summary>
        /// This method should get the win32cominstance running out of the task manager and also if you have temporary files open.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="onlyIfExists"></param>
        /// <returns></returns>
        private ExcelComAppWrapper ReuseIfExistsOrOpenInNewProcess(ExcelStartOptions excelStartOptions, string filePath, bool onlyIfExists, out bool isRunning)
        {
            // A non-null result means a running instance already has the document open; its
            // instance is wrapped and reported as running.
            var analyzerRessult = _excelAttachAnalyzer.IdentifyRuntimeInstancesByDocumentPath(filePath, false);
            if (analyzerRessult != null)
            {
                isRunning = true;
                return analyzerRessult.ExcelInstance.ToExcelComAppWrapper();
            }

            // Raised only when reuse was mandatory and no instance holds the file; the message
            // includes the path.
            if (onlyIfExists)
            {
                throw new ExcelException(string.Format(UiPath_Excel.Exception_ExcelProcessNotFound, filePath));
            }

            return _comAppManager.StartOrAttach(ComAppOptions.None, excelStartOptions, out isRunning);
        }
    }
}
