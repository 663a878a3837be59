/*
 * Holds one Excel COM application instance for workbook operations. The instance is either passed
 * in up front or found lazily the first time a file path is requested. When process options are
 * given, the instance's current visibility, alert and macro settings are captured first, then the
 * requested settings are applied. The window handle is mapped to a process id, which drives both
 * the liveness check and the file-path conflict callback. Quit and Dispose restore the captured
 * settings on an instance that was already running; otherwise they ask Excel to quit if no
 * documents are open. In both cases the COM object is then released.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using UiPath.Excel.Helpers;
using UiPath.Excel.Helpers.ComApp;
using OfficeInterop = Microsoft.Office.Interop.Excel;

namespace UiPath.Excel
{
    internal sealed class ExcelProcess : IExcelProcess
    {
        private ExcelComAppWrapper _comWrapper;
        private Process _excelProcess;
        private bool _wasAlreadyRunning;
        /// <summary>
        /// Receives a file path and the Excel process id. A false result makes
        /// GetComWrapperForFilePath return null.
        /// </summary>
        private readonly Func<string, int, bool> _filePathConflictResolutionAction;
        private readonly ExcelProcessOptions? _excelProcessOptions;
        /// <summary>
        /// This stays null until SaveInitialProcessOptions runs. While it is null, the restore in
        /// QuitOrRestoreOptions applies nothing, because ApplyProcessOptions returns early on null
        /// options.
        /// </summary>
        private ExcelProcessOptions? _initalProcessOptions = null;
        /// <summary>
        /// Returns the found wrapper together with whether that Excel instance was already running.
        /// </summary>
        private readonly Func<string, Tuple<ExcelComAppWrapper, bool>> _lazyFindProcessFunc;

        public int? ProcessId { get; private set; }

        public bool Visible { get; set; }

        internal ExcelProcess(ExcelComAppWrapper comAppWrapper, bool wasAlreadyRunning, Func<string, int, bool> filePathConflictResolutionAction, ExcelProcessOptions? excelProcessOptions = null)
        {
            // The constructor rejects a null wrapper here; SetProcessId relies on that by
            // dereferencing _comWrapper.
            _comWrapper = comAppWrapper ?? throw new ArgumentNullException(nameof(comAppWrapper));
            _excelProcessOptions = excelProcessOptions;
            if (_excelProcessOptions != null)
            {
                // The current settings must be saved before the requested ones are applied.
                // Otherwise the values saved for restoring would be the requested ones.
                SaveInitialProcessOptions(comAppWrapper);
                ApplyProcessOptions(comAppWrapper, _excelProcessOptions.GetValueOrDefault());
            }
            _wasAlreadyRunning = wasAlreadyRunning;
            _filePathConflictResolutionAction = filePathConflictResolutionAction;
            SetProcessId();
        }

        internal ExcelProcess(Func<string, Tuple<ExcelComAppWrapper, bool>> lazyFindProcessFunc, ExcelProcessOptions excelProcessOptions)
        {
            // Nothing touches COM until GetComWrapperForFilePath is first called. No conflict
            // callback is set in this form, so the conflict check there is always skipped.
            _lazyFindProcessFunc = lazyFindProcessFunc;
            _excelProcessOptions = excelProcessOptions;
        }

        public ExcelComAppWrapper GetComWrapperForFilePath(string filePath, out bool wasAlreadyRunning)
        {
            // The lookup runs once. Later calls reuse the cached wrapper and its already-applied
            // options.
            if (_comWrapper == null && _lazyFindProcessFunc != null)
            {
                var result = _lazyFindProcessFunc(filePath);
                _comWrapper = result.Item1;
                _wasAlreadyRunning = result.Item2;

                SaveInitialProcessOptions(_comWrapper);
                ApplyProcessOptions(_comWrapper, _excelProcessOptions);

                SetProcessId();
            }

            if (_filePathConflictResolutionAction != null && ProcessId != null && _comWrapper != null)
            {
                // When the callback rejects the path, the caller receives null and
                // wasAlreadyRunning is reported as false.
                if (!_filePathConflictResolutionAction(filePath, ProcessId.Value))
                {
                    wasAlreadyRunning = false;
                    return null;
                }
            }

            wasAlreadyRunning = _wasAlreadyRunning;
            return _comWrapper;
        }

        /// <summary>
        /// Check if the Excel process is still running 
        /// </summary>
        public bool IsAlive() => _excelProcess?.HasExited == false;

        /// <summary>
        /// Terminate the current Excel process.
        /// </summary>
        /// <returns>True if the process was closed. False otherwise.</returns>
        public bool Quit()
        {
            // This stays true on the restore path, and also when an exception inside
            // QuitOrRestoreOptions is swallowed.
            var quitResult = true;

            if (_comWrapper?.ComObj == null)
            {
                // The Excel process is released and can't be closed.
                _comWrapper = null;
                return true;
            }

            // IsAlive is false when no Process could be resolved for the id. The quit or restore
            // step is then skipped, but the COM reference is still released.
            if (IsAlive())
                QuitOrRestoreOptions(ref quitResult);

            if (Marshal.IsComObject(_comWrapper.ComObj))
                Marshal.ReleaseComObject(_comWrapper.ComObj);

            return quitResult;
        }

        private void QuitOrRestoreOptions(ref bool quitExcel)
        {
            // In case Quit is called after an error occured, the object may be disposed. There is nothing else to do.
            try
            {
                // An instance that was already running is left open with its original settings
                // restored.
                if (_wasAlreadyRunning)
                {
                    ApplyProcessOptions(_comWrapper, _initalProcessOptions);
                }
                else
                {
                    // When the helper returns false, Excel stays open and UserControl is set so
                    // the user can keep working with it. Quit then returns false.
                    quitExcel = ExcelInteropHelpers.QuitExcelIfNoDocumentsOpen(_comWrapper.ComObj, _ => { });
                    if (!quitExcel)
                        _comWrapper.ComObj.UserControl = true; // hand back over to user
                }
            }
            catch (Exception)
            {
                // noop
            }
        }

        public void Dispose()
        {
            Quit();
        }

        private static void ApplyProcessOptions(ExcelComAppWrapper excelComAppWrapper, ExcelProcessOptions? excelProcessOptions)
        {
            // Does nothing when there is no COM object or no options.
            if (excelComAppWrapper?.ComObj == null || excelProcessOptions == null)
                return;

            excelComAppWrapper.ComObj.Visible = excelProcessOptions.GetValueOrDefault().Visible;

            ExcelContextHelper.Execute(() =>
            {
                // Alerts are enabled only if Excel is also visible. For example, Visible false
                // with DisplayAlerts true gives false.
                excelComAppWrapper.ComObj.DisplayAlerts = excelComAppWrapper.ComObj.Visible
                    && excelProcessOptions.GetValueOrDefault().DisplayAlerts;
                excelComAppWrapper.ComObj.AutomationSecurity = excelProcessOptions.GetValueOrDefault().MacroSettings.ConvertToMsoAutomationSecurity();
            }, ExcelContext.DisplayAlerts);
        }

        private void SaveInitialProcessOptions(ExcelComAppWrapper excelComAppWrapper)
        {
            if (excelComAppWrapper?.ComObj == null)
                return;

            // These captured values are what QuitOrRestoreOptions reapplies to an instance that
            // was already running.
            _initalProcessOptions = new ExcelProcessOptions
            {
                DisplayAlerts = excelComAppWrapper.ComObj.DisplayAlerts,
                Visible = excelComAppWrapper.ComObj.Visible,
                MacroSettings = excelComAppWrapper.ComObj.AutomationSecurity.ConvertToMacroSettings()
            };
        }

        private void SetProcessId()
        {
            if (_comWrapper.ComObj != null)
            {
                // ProcessId is set even when the lookup yields 0. Only a positive id is turned
                // into a Process. Any failure there is swallowed and leaves _excelProcess null, so
                // IsAlive reports false.
                NativeMethods.GetWindowThreadProcessId(_comWrapper.ComObj.Hwnd, out var processId);
                ProcessId = processId;
                try
                {
                    if (processId > 0)
                    {
                        _excelProcess = Process.GetProcessById(processId);
                    }
                }
                catch (Exception)
                {
                    // noop
                }
            }
        }
    }
}
