using System;
using UiPath.Excel.Helpers;
using UiPath.Excel.Helpers.ComApp;
using UiPath.Excel.Model;

namespace UiPath.Excel
{
    /// <summary>
    /// A factory class for creating extended workbooks
    /// </summary>
    internal class ExtendedWorkbookFactory : IExtendedWorkbookFactory
    {
        #region Private Members

        /// <summary>
        /// The ExtededWorkbook to return
        /// </summary>
        private readonly IExtendedWorkbook _extendedWorkbook;

        /// <summary>
        /// The workbook generation arguments
        /// </summary>
        public WorkbookArguments WorkbookArguments { get; }

        /// <summary>
        /// Excel app generation options
        /// </summary>
        public ComAppOptions ExcelComAppOptions { get; }

        /// <summary>
        /// Manager for <see cref="ExcelComAppWrapper"/> handling
        /// </summary>
        public IExcelComAppManager ExcelComAppManager { get; }

        /// <summary>
        /// Process scope. Can be null
        /// </summary>
        public IExcelProcess ExcelProcess { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor using a <see cref="WorkbookArguments"/> instance. Useful for existing files on disk
        /// </summary>
        /// <param name="workbookArguments">The input workbook arguments</param>
        public ExtendedWorkbookFactory(WorkbookArguments workbookArguments, IExcelProcess excelProcess)
        {
            this.WorkbookArguments = workbookArguments ?? throw new ArgumentNullException(nameof(workbookArguments));
            ExcelProcess = excelProcess ?? throw new ArgumentNullException(nameof(excelProcess));
            this.ExcelComAppOptions = ComAppOptions.None;
        }

        public ExtendedWorkbookFactory(WorkbookArguments workbookArguments, IExcelComAppManager comAppManager, ComAppOptions comAppOptions)
        {
            this.WorkbookArguments = workbookArguments ?? throw new ArgumentNullException(nameof(workbookArguments));
            ExcelComAppManager = comAppManager ?? throw new ArgumentNullException(nameof(comAppManager));
            this.ExcelComAppOptions = comAppOptions;
        }

        /// <summary>
        /// Constructor using an <see cref="ExtendedWorkbook"/> instance.
        /// </summary>
        /// <param name="workbookArguments">The workbook generation arguments</param>
        /// <param name="extendedWorkbook">An <see cref="ExtendedWorkbook"/> instance (useful for SaveAs operation for example)</param>
        public ExtendedWorkbookFactory(WorkbookArguments workbookArguments, IExtendedWorkbook extendedWorkbook)
        {
            this.WorkbookArguments = workbookArguments ?? throw new ArgumentNullException(nameof(workbookArguments));
            this._extendedWorkbook = extendedWorkbook;
        }


        #endregion

        #region IExtendedWorkbookFactory

        /// <inheritdoc/>
        public IExtendedWorkbook Create(bool attachOnly)
        {
            // A workbook given at construction is returned as is, and nothing is opened.
            if (this._extendedWorkbook != null)
            {
                return this._extendedWorkbook;
            }

            // Project defaults fill the unset options before they are used for opening and
            // resizing.
            InitializeWorkbookArgumentsForGlobalFiles();
            ExcelComAppWrapper appInstance;
            if (ExcelProcess != null)
            {
                // A process scope takes priority over both attach-only and starting the
                // application.
                appInstance = ExcelProcess.GetComWrapperForFilePath(this.WorkbookArguments.Path, out _);
            }
            else if (attachOnly)
            {
                // Attach-only never starts the application and may return null.
                appInstance = this.ExcelComAppManager.Attach(this.ExcelComAppOptions);
            }
            else
            {
                var excelStartOptions = new ExcelStartOptions()
                {
                    StartMethod = this.WorkbookArguments.ExcelStartMethod,
                    SecondsToWait = this.WorkbookArguments.SecondsToWaitForExcel
                };
                appInstance = this.ExcelComAppManager.StartOrAttach(this.ExcelComAppOptions, excelStartOptions, out _);
            }

            if (appInstance == null)
            {
                throw new ExcelException(Properties.UiPath_Excel.CannotOpenWorkbookException);
            }

            // Releases the COM object before throwing, so an unsupported application is not kept
            // referenced.
            if (!appInstance.ComObj.IsOffice2010OrNewer())
            {
                // Put this in a separate var here so you don't need to provide a reference
                var instance = appInstance.ComObj;
                MarshalHelpers.ReleaseAndClearComObject(ref instance);

                throw new ExcelException(Properties.UiPath_Excel.Office2010OrNewerRequiredException);
            }

            // Opening the workbook and resizing the window come after this wrapper takes the
            // application.
            var extendedWorkbookApplication = new ExtendedWorkbookApplication(appInstance, this.WorkbookArguments.AutoSave, null);

            extendedWorkbookApplication.InternalOpenWorkbook(this.WorkbookArguments, attachOnly);

            this.SetWorkbookWindowSize(extendedWorkbookApplication, this.WorkbookArguments);

            return extendedWorkbookApplication;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Resize window in case of a visible window and a specific window size option set.
        /// </summary>
        private void SetWorkbookWindowSize(ExtendedWorkbookApplication extendedWorkbookApplication, WorkbookArguments arguments)
        {
            // A hidden window is never resized.
            if (!arguments.Visible.GetValueOrDefault())
            {
                return;
            }

            switch (arguments.ResizeWindow)
            {
                case ResizeWindowOptions.Minimize:
                    extendedWorkbookApplication.MinimizeWindow();
                    break;
                case ResizeWindowOptions.Maximize:
                    extendedWorkbookApplication.MaximizeWindow();
                    break;
            }
        }

        private void InitializeWorkbookArgumentsForGlobalFiles()
        {
            if (this.WorkbookArguments.ReadFormatting == null)
            {
                // Explicit values are never overwritten; only null ones get the project or
                // built-in default.
                this.WorkbookArguments.ReadFormatting = WorkbookDefaultOptions.ProjectSettings?.ReadFormatting ?? ReadFormattingOptions.Default;
            }

            if (this.WorkbookArguments.Visible == null)
            {
                this.WorkbookArguments.Visible = WorkbookDefaultOptions.ProjectSettings?.ShowExcelWindow ?? true;
            }
        }


        #endregion
    }
}
