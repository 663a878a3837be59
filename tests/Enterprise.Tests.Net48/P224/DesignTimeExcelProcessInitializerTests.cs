extern alias P053;

using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using P053::UiPath.Excel;
using Xunit;
using ThreadState = System.Threading.ThreadState;

namespace Enterprise.Tests.P224
{
    // Indicate in Excel kills the hidden helper processes that loads of autocomplete options started.
    public class DesignTimeExcelProcessInitializerTests
    {
        // Its options load starts a helper process only once the Indicate thread is blocked.
        private sealed class SlowLoadFactory : IDesignTimeExcelWrapperFactory
        {
            public readonly ManualResetEventSlim Loading = new ManualResetEventSlim();
            public volatile Thread IndicateThread;

            public IDesignTimeExcelWrapper AutoCompleteAttachOrCreateHidden(WorkbookArguments workbookArguments, ExcelStartOptions options, ISignalExcelProcessEvents processEvents)
            {
                Loading.Set();
                var waited = System.Diagnostics.Stopwatch.StartNew();
                while ((IndicateThread == null || (IndicateThread.ThreadState & ThreadState.WaitSleepJoin) == 0) && waited.Elapsed < TimeSpan.FromSeconds(10))
                {
                    Thread.Sleep(10);
                }
                processEvents.ExcelProcessCreated(42);
                return null;
            }

            public IDesignTimeExcelWrapper AutoCompleteAttachOrCreateNew(WorkbookArguments workbookArguments, ExcelStartOptions options) => null;
            public IDesignTimeExcelWrapper OpenWorkbook(WorkbookArguments workbookArguments, ExcelStartOptions options) => throw new NotSupportedException();
            public IDesignTimeExcelWrapper AttachToAnyWorkbook() => throw new NotSupportedException();
            public IDesignTimeExcelWrapper AutoCompleteAttachOnly(WorkbookArguments workbookArguments, ExcelStartOptions options) => throw new NotSupportedException();
            public IDesignTimeExcelWrapper AutoCompleteAttachOrCreateHidden(WorkbookArguments workbookArguments, ExcelStartOptions options) => throw new NotSupportedException();
            public IDesignTimeExcelWrapper AttachToProcess(int pid, int? windowHwnd, string callerAppName = null) => throw new NotSupportedException();
            public bool IsExcelFileOpened(string excelFile) => throw new NotSupportedException();
        }

        [Fact]
        public void Indicate_kills_the_helper_process_of_an_options_load_that_was_still_starting_it()
        {
            var factory = new SlowLoadFactory();
            var killed = new ConcurrentQueue<int>();
            var initializer = new DesignTimeExcelProcessInitializer(factory, killed.Enqueue);

            var load = Task.Run(() => initializer.OpenOrAttachExcelForAutoCompleteOptions(null, null));
            Assert.True(factory.Loading.Wait(TimeSpan.FromSeconds(10)));
            factory.IndicateThread = Thread.CurrentThread;
            initializer.OpenOrAttachExcelForIndicateInExcel(null, null);
            Assert.True(load.Wait(TimeSpan.FromSeconds(10)));

            Assert.Equal(new[] { 42 }, killed.ToArray());
        }
    }
}
