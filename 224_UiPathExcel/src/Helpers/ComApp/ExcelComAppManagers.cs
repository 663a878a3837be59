using System;
using Microsoft.Office.Interop.Excel;
using UiPath.Shared;
using UiPath.Shared.Desktop;

namespace UiPath.Excel.Helpers.ComApp
{
    /// <summary>
    /// One Excel shared by every user in the process: the first user attaches or starts it, and it is
    /// closed (when this manager started it and no workbook is left open) after the last user
    /// released it and the cache period passed.
    /// </summary>
    internal sealed class ExcelComAppReferenceCountManager : IExcelComAppManager
    {
        public static ExcelComAppReferenceCountManager Instance { get; } = new ExcelComAppReferenceCountManager();

        private readonly CountManager _manager = new CountManager();

        public ExcelComAppWrapper StartOrAttach(ComAppOptions options, ExcelStartOptions startOptions, out bool wasAlreadyRunning)
        {
            var app = _manager.StartOrAttach(startOptions, options.KillOnJobClose, out wasAlreadyRunning);
            return new RefCountExcelComAppWrapper(app, _manager, options.CachePeriod);
        }

        public ExcelComAppWrapper Attach(ComAppOptions options)
        {
            var app = _manager.Attach();
            return new RefCountExcelComAppWrapper(app, _manager, options.CachePeriod);
        }

        /// <summary>
        /// A new application is not shared: it is counted by its own manager.
        /// </summary>
        public ExcelComAppWrapper StartNewApplication(ComAppOptions options, ExcelStartOptions startOptions)
        {
            var manager = new CountManager(attach: false);
            var app = manager.StartOrAttach(startOptions, options.KillOnJobClose, out _);
            return new RefCountExcelComAppWrapper(app, manager, options.CachePeriod);
        }

        private sealed class CountManager : ComAppReferenceCountManager<Application, ExcelStartOptions, int>
        {
            private readonly bool _attach;

            public CountManager(bool attach = true) : base(false)
            {
                _attach = attach;
            }

            protected override Application AttachToOpenApplication() =>
                _attach ? ExcelHelpers.AttachToOpenExcel() : throw new InvalidOperationException();

            protected override Application StartNewApplication(ExcelStartOptions startOptions) =>
                ExcelHelpers.StartNewApplication(startOptions ?? ExcelStartOptions.StartAsComServer);

            protected override int TryGetHwnd(Application app) => app.Hwnd;

            protected override int GetProcessIdFromWindowHwnd(int hwnd)
            {
                NativeMethods.GetWindowThreadProcessId(hwnd, out int processId);
                return processId;
            }

            /// <summary>
            /// The initial state is the number of sheets a new workbook gets, restored on release.
            /// </summary>
            protected override int GetInitialState(Application app) => app.SheetsInNewWorkbook;

            protected override bool QuitApplicationIfNecessary(Application app, int initialAppState)
            {
                if (app is null)
                {
                    return false;
                }
                app.SheetsInNewWorkbook = initialAppState;
                if (_alreadyOpened)
                {
                    return false;
                }
                using (app.Workbooks.DisposeWithReleaseComObject(out var workbooks))
                {
                    if (workbooks.Count > 0)
                    {
                        return false;
                    }
                }
                app.Quit();
                return true;
            }
        }
    }

    /// <summary>
    /// No sharing: each user gets its own reference to a running Excel, or an Excel started for it,
    /// which is quit when that user disposes it with no workbook left open.
    /// </summary>
    internal sealed class ExcelMultiComAppManager : IExcelComAppManager
    {
        public static ExcelMultiComAppManager Instance { get; } = new ExcelMultiComAppManager(false);

        /// <summary>
        /// For an owner that closes the applications itself (a process scope): disposing the
        /// wrappers it hands out leaves the application alone.
        /// </summary>
        public static ExcelMultiComAppManager InstanceNoDispose { get; } = new ExcelMultiComAppManager(true);

        private readonly bool _noDispose;

        private ExcelMultiComAppManager(bool noDispose)
        {
            _noDispose = noDispose;
        }

        public ExcelComAppWrapper StartOrAttach(ComAppOptions options, ExcelStartOptions startOptions, out bool wasAlreadyRunning)
        {
            try
            {
                var app = ExcelHelpers.AttachToOpenExcel();
                wasAlreadyRunning = true;
                return _noDispose ? new NoDisposeExcelComAppWrapper(app) : new ExcelComAppWrapper(app);
            }
            catch (Exception)
            {
                wasAlreadyRunning = false;
                return StartNewApplication(options, startOptions);
            }
        }

        public ExcelComAppWrapper Attach(ComAppOptions options)
        {
            var app = ExcelHelpers.AttachToOpenExcel();
            return _noDispose ? new NoDisposeExcelComAppWrapper(app) : new ExcelComAppWrapper(app);
        }

        public ExcelComAppWrapper StartNewApplication(ComAppOptions options, ExcelStartOptions startOptions)
        {
            var app = ExcelHelpers.StartNewApplication(startOptions ?? ExcelStartOptions.StartAsComServer);
            return _noDispose ? new NoDisposeExcelComAppWrapper(app) : new QuitOnDisposeWrapper(app);
        }

        private sealed class QuitOnDisposeWrapper : ExcelComAppWrapper
        {
            public QuitOnDisposeWrapper(Application comObj) : base(comObj)
            {
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && ComObj != null)
                {
                    try
                    {
                        using (ComObj.Workbooks.DisposeWithReleaseComObject(out var workbooks))
                        {
                            if (workbooks.Count == 0)
                            {
                                ComObj.Quit();
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // the application may already be gone; the reference is released below
                    }
                }
                base.Dispose(disposing);
            }
        }
    }

    /// <summary>
    /// The one process-wide Excel of <see cref="ExcelSingleInstanceManager"/>: users never close it,
    /// the instance manager's Release does.
    /// </summary>
    internal sealed class ExcelSingleComAppManager : IExcelSingleComAppManager
    {
        public static ExcelSingleComAppManager Instance { get; } = new ExcelSingleComAppManager();

        public ExcelComAppWrapper StartOrAttach(ComAppOptions options, ExcelStartOptions startOptions, out bool wasAlreadyRunning) =>
            new NoDisposeExcelComAppWrapper(ExcelSingleInstanceManager.InstanceManager.StartOrAttach(out wasAlreadyRunning, startOptions ?? ExcelStartOptions.StartAsComServer));

        public ExcelComAppWrapper Attach(ComAppOptions options) =>
            new NoDisposeExcelComAppWrapper(ExcelSingleInstanceManager.InstanceManager.Attach());

        public ExcelComAppWrapper StartNewApplication(ComAppOptions options, ExcelStartOptions startOptions) =>
            new NoDisposeExcelComAppWrapper(ExcelSingleInstanceManager.InstanceManager.StartOrAttach(out _, startOptions ?? ExcelStartOptions.StartAsComServer));

        /// <summary>
        /// With closeExcel set the process-wide Excel is released (and quit when it was started
        /// here); otherwise it is kept for the next user.
        /// </summary>
        public void Release(bool closeExcel)
        {
            if (closeExcel)
            {
                ExcelSingleInstanceManager.InstanceManager.Release();
            }
        }
    }
}
