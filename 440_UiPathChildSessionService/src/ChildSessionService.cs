using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ChildSession.Client;
using UiPath.ChildSession.Client.Helpers;
using UiPath.ChildSession.Client.UI;
using UiPath.Shared.Threading;

namespace UiPath.ChildSession.Service
{
    /// <summary>
    /// Serves the client of the main session from inside the child session.
    /// </summary>
    public class ChildSessionService : IChildSessionService
    {
        private readonly Lazy<WindowsFormsApplicationHost> _formsHost = new Lazy<WindowsFormsApplicationHost>(() => new WindowsFormsApplicationHost());
        private SwitchToMainDesktopForm _switchToMainDesktopForm;

        /// <summary>
        /// The process starts in this service's session, which is the child session.
        /// </summary>
        public Task<int> StartProcess(string fileName, string arguments, CancellationToken ct = default)
        {
            using (var process = Process.Start(new ProcessStartInfo(fileName, arguments ?? "") { UseShellExecute = false }))
                return Task.FromResult(process.Id);
        }

        /// <summary>
        /// The form is made once, on the forms thread, and brought to the front on every call.
        /// </summary>
        public Task ShowSwitchDesktopForm() => _formsHost.Value.Scheduler.Run(() =>
        {
            _switchToMainDesktopForm ??= new SwitchToMainDesktopForm();
            _switchToMainDesktopForm.ShowInFront();
        });
    }
}
