/*
 * Picks the window for a consent request and runs it on its own STA thread with a 60-second limit.
 * Show checks, in order, that the discovery process runs when the robot is a service, that a robot
 * user host runs in this session (starting one if not), that the domain is set, and that the code
 * has exactly six digits. Any failed check shows the error window instead. Each window runs its
 * own dispatcher loop, which its Closed handler shuts down so that the thread ends and Join
 * returns.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Threading;
using UiPath.BrowserInvocation.ProtocolHandler.Views;
using UiPath.BrowserInvocation.Shared.Utilities;
using UiPath.BrowserInvocation.Shared.Utilities.Interface;

namespace UiPath.BrowserInvocation.ProtocolHandler
{
    public class UiPathWebProtocol
    {
        private readonly IServiceProcessUtility _serviceProcessUtility;
        private readonly int consentCode;
        private readonly string domain;
        /// <summary>
        /// The user host executable is expected next to this program; it is launched only when no
        /// user host runs in the current session.
        /// </summary>
        private static readonly string RobotListenerPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UiPath.RobotJS.UserHost.exe");

        public UiPathWebProtocol(int consentCode, string domain)
        {
            this.consentCode = consentCode;
            this.domain = domain;
            _serviceProcessUtility = new ServiceProcessUtility();
        }

        public void Show()
        {
            Thread consentWindowThread;
            // && short-circuits, so RobotAPIProcessRunning, which may start a process, runs only
            // after the discovery check passes; a code such as 12345 is non-zero but fails the
            // six-digit pattern.
            if (PortDiscoveryServiceRunning() && RobotAPIProcessRunning() && !string.IsNullOrEmpty(domain) && consentCode != 0 && Regex.IsMatch(consentCode.ToString(), "^[0-9]{6}$"))
            {
                consentWindowThread = new Thread(delegate () { ConsentWindow(); });

                Log.Information<UiPathWebProtocol>("Consent window shown - " + DateTime.Now.ToLongTimeString());
            }
            else
            {
                consentWindowThread = new Thread(delegate () { ErrorWindow(); });

                Log.Information<UiPathWebProtocol>("Error window shown");
            }

            // WPF windows need a single-threaded apartment, and the apartment state must be set
            // before Start.
            consentWindowThread.SetApartmentState(ApartmentState.STA);
            consentWindowThread.Start();

            // Join waits up to 60 seconds, the same as the consent window's own timer; if the
            // thread is still running after that, it is aborted.
            if (!consentWindowThread.Join(new TimeSpan(0, 0, 60)))
            {
                consentWindowThread.Abort();
            }
        }

        private void ConsentWindow()
        {
            var secureAppWindow = new ConsentWindow(consentCode, domain);
            secureAppWindow.Show();
            // Closing the window stops the Dispatcher.Run loop below, which lets this thread
            // method return.
            secureAppWindow.Closed += (s, e) => secureAppWindow.Dispatcher.InvokeShutdown();
            Dispatcher.Run();
        }

        private void ErrorWindow()
        {
            var errorWindow = new ErrorWindow();
            errorWindow.Show();
            errorWindow.Closed += (s, e) => errorWindow.Dispatcher.InvokeShutdown();
            Dispatcher.Run();
        }

        private bool PortDiscoveryServiceRunning()
        {
            var result = false;
            // Without the service install there is no discovery process to check, so the check
            // counts as passed.
            if (_serviceProcessUtility.IsRobotJsInstalledAsService())
            {
                result = Process.GetProcessesByName("UiPath.RobotJS.ServiceHost").IsNotEmpty();
            }
            else
            {
                result = true;
            }

            return result;
        }

        private bool RobotAPIProcessRunning()
        {
            var result = true;
            try
            {
                var currentSessionID = Process.GetCurrentProcess().SessionId;

                var robotJSServiceHostList = Process.GetProcessesByName("UiPath.RobotJS.UserHost");

                // Only user hosts in this process's session count, so one running for another
                // logged-on user does not satisfy the check.
                if (robotJSServiceHostList.IsEmpty() || robotJSServiceHostList.Where(p => p.SessionId == currentSessionID)?.Count() == 0)
                {
                    // Starts the user host hidden and without a window, and takes Process.Start's
                    // return value as the result; a missing executable throws and is logged below
                    // as false.
                    result = new Process
                    {
                        StartInfo = new ProcessStartInfo
                        {
                            FileName = RobotListenerPath,
                            RedirectStandardOutput = true,
                            RedirectStandardError = true,
                            UseShellExecute = false,
                            CreateNoWindow = true,
                            WindowStyle = ProcessWindowStyle.Hidden
                        }
                    }.Start();
                }
            }
            catch (Exception exception)
            {
                Log.Error<UiPathWebProtocol>(exception, "");
                result = false;
            }

            return result;
        }
    }
}
