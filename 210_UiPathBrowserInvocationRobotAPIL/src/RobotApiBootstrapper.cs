/*
 * Entry point that prepares the environment and starts the HTTP listener, one per Windows session.
 * Main points UIPATH_USER_SERVICE_PATH at a UiPath.Service.UserHost.exe one folder up when it
 * exists, hooks logging of unhandled exceptions, then calls Start. Start skips launching when
 * another copy of this executable already runs in the same session. Otherwise it picks a port with
 * GetPort and builds a RobotApiListener bound to 127.0.0.1. Any startup failure, including one
 * thrown by the listener's constructor, is logged rather than rethrown.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using UiPath.BrowserInvocation.Shared.Impl;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Utilities;
using UiPath.BrowserInvocation.Shared.Utilities.Interface;

namespace UiPath.BrowserInvocation.RobotAPI.Listener
{
    public class RobotApiBootstrapper
    {
        private readonly IServiceProcessUtility _serviceProcessUtility;

        public RobotApiBootstrapper(IServiceProcessUtility serviceProcessUtility)
        {
            _serviceProcessUtility = serviceProcessUtility;
        }

        public static void Main()
        {
            ImproveRobotClientUserServicePath();

            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                Log.Error<RobotApiBootstrapper>(args.ExceptionObject.ToString());
            };
            var bootstrapper = new RobotApiBootstrapper(new ServiceProcessUtility());
            bootstrapper.Start();
        }

        public int GetPort()
        {
            int port;
            // When the robot runs as a service, binding loopback port 0 lets the OS choose a free
            // port, which is read back and released so RobotApiListener can take it. Otherwise the
            // configured ListenerPort is used, and a missing or non-numeric value leaves port at
            // 0.
            if (_serviceProcessUtility.IsRobotJsInstalledAsService())
            {
                var l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                port = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
            }
            else
            {
                int.TryParse(ConfigurationManager.AppSettings["ListenerPort"], out port);
            }
            return port;
        }

        public void Start()
        {
            try
            {
                if (!IsAlreadyRunning())
                {
                    var port = GetPort();
                    Log.Information<RobotApiBootstrapper>(string.Format("Listener starting on {0}", port));
                    var listener = new RobotApiListener(string.Format("http://{0}:{1}", "127.0.0.1", port), port, new RequestDispatcher(), new HttpClient(new HttpClientHandler() { UseDefaultCredentials = true}) );
                    listener.Start();
                }
            }
            catch (Exception ex)
            {
                Log.Error<RobotApiBootstrapper>(ex, string.Empty);
            }
        }

        private bool IsAlreadyRunning()
        {
            var currentSessionId = Process.GetCurrentProcess().SessionId;
            var assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            var runningListeners = Process.GetProcessesByName(assemblyName);

            if (ListUtility.IsNotEmpty(runningListeners))
                return runningListeners?.Where(p => p.SessionId == currentSessionId).Count() > 1;

            return false;
        }

        private static void ImproveRobotClientUserServicePath()
        {
            // The relative segment resolves one folder above the executable's directory when
            // File.Exists checks the path.
            var pathToServiceUserHostExecutable = Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory, 
                @"..\UiPath.Service.UserHost.exe"
            );
            
            if (File.Exists(pathToServiceUserHostExecutable))
            {
                Environment.SetEnvironmentVariable("UIPATH_USER_SERVICE_PATH", pathToServiceUserHostExecutable);
            }
        }
    }
}
