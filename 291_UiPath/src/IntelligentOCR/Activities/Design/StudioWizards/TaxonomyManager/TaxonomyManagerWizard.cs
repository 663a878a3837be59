/*
 * Opens the Taxonomy Manager in a separate UI process while the host window stays disabled.
 * RunWizard starts the out-of-process call on a pool thread and pumps a nested dispatcher frame
 * until that task ends. It then re-enables the window and returns no activity. Failures in the
 * worker are traced and shown to the user, not rethrown.
 */
using System;
using System.Activities;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using UiPath.Activities.Contracts;
using UiPath.IntelligentOCR.Activities.Design.Properties;
using UiPath.TorvaVio.OutOfProcessUi.Common;
using UiPath.TorvaVio.OutOfProcessUi.Common.Client;
using UiPath.TorvaVio.WPF.Windows;

namespace UiPath.IntelligentOCR.Activities.Design.StudioWizards.TaxonomyManager
{
    public class TaxonomyManagerWizard : WizardBase
    {
        private readonly IntPtr _mainWindowHandle;

        public TaxonomyManagerWizard()
        {
            // Captured once at construction; Process.MainWindowHandle is IntPtr.Zero when the
            // process has no main window.
            _mainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
        }

        public override Activity RunWizard()
        {
            WindowInterop.EnableWindow(_mainWindowHandle, false);
            var frame = new DispatcherFrame();

            try
            {
                Task.Run(() => RunTaxonomyManager()).ContinueWith(_ => frame.Continue = false, TaskScheduler.Default);

                // Blocks while still pumping UI messages; the continuation ends the frame whether
                // the task succeeds or faults.
                Dispatcher.PushFrame(frame);
            }
            finally
            {
                // In a finally block so the main window is re-enabled even if pumping throws.
                WindowInterop.EnableWindow(_mainWindowHandle, true);
            }

            return null;
        }

        private void RunTaxonomyManager()
        {
            try
            {
                int currentPid = Process.GetCurrentProcess().Id;
                const int timeout = 30 * 1000; // 30 seconds

                // Bound to the current process id with a 30 000 ms timeout, and disposed once the
                // call returns.
                using (OutOfProcessUi outOfProcessUi = OutOfProcessUi.CreateInstance(currentPid, timeout))
                    outOfProcessUi.OpenTaxonomyManager("DocumentProcessing\\taxonomy.json");
            }
            catch (Exception e)
            {
                Trace.TraceError($"Could not open Taxonomy Manager: {e}");
                MessageBox.Show(UiPath_IntelligentOCR_Activities_Design.ErrorOpeningTaxonomyManager);
            }
        }
    }
}
