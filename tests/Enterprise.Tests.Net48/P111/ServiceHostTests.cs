using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UiPath.Service.Host;
using Xunit;

namespace Enterprise.Tests.P111
{
    public class ServiceHostTests
    {
        /// <summary>
        /// The program runs in a terminal (script gives it one), as Ctrl+C reaches a console
        /// program only there; exec leaves no shell between to take it.
        /// </summary>
        [Fact]
        public void Service_host_runs_the_robot_service_in_the_console_until_ctrl_c() => MonoExit.Twice(() =>
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UiPath.Service.Host.exe");
            var start = new ProcessStartInfo("script", $"-qfec \"exec mono '{exe}'\" /dev/null")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            var output = new StringBuilder();
            var started = new ManualResetEventSlim();
            using (var process = Process.Start(start))
            {
                process.OutputDataReceived += (_, e) =>
                {
                    lock (output)
                        output.AppendLine(e.Data);
                    if (e.Data?.Contains(ServiceBootstrapper.RobotServiceName + " started") == true)
                        started.Set();
                };
                process.BeginOutputReadLine();

                Assert.True(started.Wait(30000), output.ToString());
                process.StandardInput.Write("\u0003");
                process.StandardInput.Flush();

                MonoExit.Exited(process, 30000);
                Assert.Equal(0, process.ExitCode);
            }
            lock (output)
            {
                Assert.Contains("UiPathServiceHost starting", output.ToString());
                Assert.Contains("UiRobotSvc stopped", output.ToString());
            }
        });

        [Fact]
        public void Robot_service_can_be_stopped_twice()
        {
            var service = new RobotNTService();

            Assert.True(service.Start(null));
            Assert.True(service.Stop(null));
            Assert.True(service.Stop(null));
        }
    }
}
