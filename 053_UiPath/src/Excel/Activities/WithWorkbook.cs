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

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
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
                // Same rule as OpenWorkbook: ".xls" (lower case only) forces the Excel application
                // path.
                if (UseExcelApplication || Path.GetExtension(WorkbookPath.Get(context)).Equals(".xls"))
                {
                    workbook = WorkbookApplication.AttachOrCreateNew(new WorkbookArguments()
                        { Path = WorkbookPath.Get(context), Password = Password.Get(context) });
                }
                else
                {
                    workbook = new WorkbookFile(WorkbookPath.Get(context), Password.Get(context), true);
                }
                // If setting the output throws, the workbook is already open. The catch closes it
                // before rethrowing so no open workbook is left behind.
                Workbook.Set(context, workbook);
            }
            catch (Exception)
            {
                // Workbook is null when the open itself failed, so there is nothing to close.
                if (workbook != null)
                {
                    workbook.CloseWorkbook();
                }
                throw;
            }
            if (Body != null)
            {
                // The workbook is not closed after Body is scheduled. It stays open once Execute
                // returns.
                context.ScheduleActivity(Body);
            }
        }
    }
}
