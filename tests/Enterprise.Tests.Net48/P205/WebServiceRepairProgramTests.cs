using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.WebServiceRepair.Configuration;
using UiPath.Studio.WebServiceRepair.Shared.Models.JobArgs;
using UiPath.Studio.WebServiceRepair.Shared.Services;
using UiPath.Studio.WebServiceRepair.Shared.Interfaces;
using Xunit;

namespace Enterprise.Tests.P205
{
    public class WebServiceRepairProgramTests : IDisposable
    {
        private sealed class Callback : UiPath.Studio.WebServiceRepair.Shared.Services.Interfaces.IWebServiceRepairIpcCallback
        {
            public Task<bool> ReportProgress(string progress) => Task.FromResult(true);
        }

        private const string Wsdl =
            "<definitions xmlns='http://schemas.xmlsoap.org/wsdl/' name='Weather'><portType name='WeatherPort'>" +
            "<operation name='GetForecast'/><operation name='GetAlerts'/></portType></definitions>";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "p205-" + Guid.NewGuid().ToString("N"));

        public WebServiceRepairProgramTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        private string WriteProject(string operations)
        {
            var path = Path.Combine(_folder, "project.json");
            File.WriteAllText(path, "{\"name\":\"Forecasts\",\"webServices\":[{\"namespace\":\"Weather\",\"webDocumentUri\":\"weather.wsdl\"," +
                "\"serviceType\":\"Soap\",\"operations\":" + operations + ",\"rawDocument\":\"" + Wsdl.Replace("'", "\\u0027") + "\"}]}");
            return path;
        }

        private static string AssemblyPath(string folder) => Path.Combine(folder, ".local", "WebServices", "Weather.dll");

        [Fact]
        public async Task The_program_serves_the_repair_and_generates_the_missing_service_assembly()
        {
            var project = WriteProject("[]");
            var endpoint = "p205-" + Guid.NewGuid().ToString("N");
            var exe = Path.Combine(AppContext.BaseDirectory, "UiPath.Studio.WebServiceRepair.exe");
            var start = new ProcessStartInfo("mono", $"\"{exe}\" -e {endpoint}") { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            start.EnvironmentVariables["XDG_DATA_HOME"] = _folder;
            using (var program = Process.Start(start))
            {
                try
                {
                    var adapter = new WebServiceRepairServerAdapter(false, (name, callback, observer) =>
                        new WebServiceRepairIpcFactory(name, callback, observer, new IpcFactoryBaseServices(new FileSystem(), null)));
                    await Task.Delay(1500);
                    await adapter.ConnectToServer(endpoint, "Studio", ownsServerInstance: false);

                    var progress = new TaskCompletionSource<string>();
                    var assemblies = (await adapter.StartServicesRepair(
                        new WebServiceRepairServerInitArgs { ProjectPath = project, Assemblies = new string[0], InitiatedBy = "test" },
                        new WebServiceRepairServiceCallArgs { OnProgressChanged = p => progress.TrySetResult(p.WebServiceName) })).ToList();

                    Assert.Equal(new[] { AssemblyPath(_folder) }, assemblies);
                    // The helper's progress comes back on the connection that shook hands.
                    Assert.Same(progress.Task, await Task.WhenAny(progress.Task, Task.Delay(10000)));
                    Assert.Equal("Weather", progress.Task.Result);
                    var types = System.Reflection.Assembly.Load(File.ReadAllBytes(assemblies[0])).GetTypes().Select(t => t.FullName).OrderBy(n => n);
                    Assert.Equal(new[] { "Weather.GetAlerts", "Weather.GetForecast" }, types);
                    Assert.False(program.HasExited);
                }
                catch (Exception e)
                {
                    if (!program.HasExited) program.Kill();
                    throw new Exception(program.StandardOutput.ReadToEnd() + program.StandardError.ReadToEnd(), e);
                }
                program.Kill();
            }
        }

        [Fact]
        public async Task Only_missing_assemblies_are_generated_and_only_the_chosen_operations_go_in()
        {
            var sl = ServiceLocator.New();
            ServiceRegistry.Register(sl);
            var service = sl.ResolveType<IWebServiceRepairIpcService>();
            var project = WriteProject("[\"getforecast\",\"Unknown\"]");
            var reported = new List<string>();
            var progress = new Progress<string>(reported.Add);

            var args = new WebServiceRepairServerInitArgs { ProjectPath = project, Assemblies = new string[0], InitiatedBy = "test" };
            var message = new UiPath.CoreIpc.Message<HandshakeArgs>(new HandshakeArgs());
            typeof(UiPath.Message).GetProperty("CallbackFactory", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(message, new Func<Type, object>(t => new Callback()));
            await service.Handshake(message);
            Assert.Equal(new[] { AssemblyPath(_folder) }, await service.StartServicesRepair(args));
            var types = System.Reflection.Assembly.Load(File.ReadAllBytes(AssemblyPath(_folder))).GetTypes().Select(t => t.FullName);
            Assert.Equal(new[] { "Weather.GetForecast" }, types);

            // A second run finds the assembly and generates nothing.
            var written = File.GetLastWriteTimeUtc(AssemblyPath(_folder));
            await Task.Delay(50);
            Assert.Equal(new[] { AssemblyPath(_folder) }, await service.StartServicesRepair(args));
            Assert.Equal(written, File.GetLastWriteTimeUtc(AssemblyPath(_folder)));
        }
    }
}
