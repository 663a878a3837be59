/*
 * Opens a workbook, exposes it through the Workbook output, runs Body with it open, then closes
 * it. The workbook is also kept in an implementation variable so the completion and fault
 * callbacks, which run later with their own context, can find and close it. If opening succeeds
 * but setting the output fails, the catch block closes the workbook before rethrowing.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using System.IO;

namespace UiPath.Excel.Activities
{
    public class WithWorkbook : NativeActivity
    {
        [Category("File")]
        [RequiredArgument]
        public InArgument<string> WorkbookPath { get; set; }

        [Category("File")]
        public InArgument<string> Password { get; set; }

        [Category("Output")]
        public OutArgument<Workbook> Workbook { get; set; }

        [Browsable(false)]
        public Activity Body { get; set; }

        [Category("Options")]
        public bool UseExcelApplication { get; set; }

        /// <summary>
        /// Holds the opened workbook while Body runs; it is registered in CacheMetadata, which the
        /// runtime requires before the variable can be read or set.
        /// </summary>
        private Variable<Workbook> openWorkbook = new Variable<Workbook>();

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            metadata.AddImplementationVariable(openWorkbook);
            metadata.AddChild(Body);
            base.CacheMetadata(metadata);
        }

        public WithWorkbook()
        {
            Body = new Sequence() { DisplayName = "Do" };
        }

        protected override void Execute(NativeActivityContext context)
        {
            Workbook workbook = null;
            try
            {
                // As in OpenWorkbook, only an exact lowercase ".xls" extension selects the Excel
                // application path.
                if (UseExcelApplication || Path.GetExtension(WorkbookPath.Get(context)).Equals(".xls"))
                {
                    workbook = WorkbookApplication.AttachOrCreateNew(new WorkbookArguments()
                        { Path = WorkbookPath.Get(context), Password = Password.Get(context) });
                }
                else
                {
                    workbook = new WorkbookFile(WorkbookPath.Get(context), Password.Get(context), true);
                }
                Workbook.Set(context, workbook);
                openWorkbook.Set(context, workbook);
            }
            catch (Exception)
            {
                if (workbook != null)
                {
                    workbook.CloseWorkbook();
                }
                throw;
            }
            if (Body != null)
            {
                // The workbook stays open while Body runs and is closed when Body completes,
                // faults or is canceled.
                context.ScheduleActivity(Body, OnBodyCompleted, OnBodyFaulted);
            }
        }

        private void OnBodyCompleted(NativeActivityContext context, ActivityInstance completedInstance)
        {
            CloseOpenWorkbook(context);
        }

        /// <summary>
        /// The fault is not marked as handled, so once the workbook is closed the exception keeps
        /// propagating.
        /// </summary>
        private void OnBodyFaulted(NativeActivityFaultContext faultContext, Exception propagatedException, ActivityInstance propagatedFrom)
        {
            CloseOpenWorkbook(faultContext);
        }

        private void CloseOpenWorkbook(NativeActivityContext context)
        {
            Workbook workbook = openWorkbook.Get(context);
            if (workbook != null)
            {
                // Clearing the variable before closing means a later call finds null and returns,
                // so each workbook is closed once.
                openWorkbook.Set(context, null);
                workbook.CloseWorkbook();
            }
        }
    }
}
