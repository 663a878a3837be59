using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.RemoteDebugging.Agent.SignalR;
using UiPath.Service.Api;
using Xunit;

namespace Enterprise.Tests.P030;

/// <summary>
/// The agent started as its README starts it (a process of its own), its temporary folder (log,
/// downloaded projects) in a folder made by each test; a remote designer is played over loopback
/// TCP, one JSON line a request, callback or answer.
/// </summary>
[Collection("robot pipes")]
public class RemoteDebuggingAgentTests : IDisposable
{
    private readonly string _temp = Directory.CreateTempSubdirectory("p030").FullName;
    private readonly List<Process> _agents = new();

    public void Dispose()
    {
        foreach (var agent in _agents)
        {
            if (!agent.HasExited)
            {
                agent.Kill();
                agent.WaitForExit();
            }
            agent.Dispose();
        }
        Directory.Delete(_temp, true);
    }

    private Process Start(params string[] args)
    {
        var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.Environment["TMPDIR"] = _temp + "/";
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "UiPath.RemoteDebugging.Agent.dll"));
        foreach (var arg in args)
        {
            start.ArgumentList.Add(arg);
        }
        var process = Process.Start(start)!;
        _agents.Add(process);
        return process;
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Starts the TCP agent and connects to it on loopback once it listens.</summary>
    private async Task<Designer> EnableAsync(params string[] extra)
    {
        var port = FreePort();
        Start(new[] { "enable", "--port", port.ToString() }.Concat(extra).ToArray());
        var deadline = DateTime.UtcNow.AddSeconds(20);
        while (true)
        {
            var client = new TcpClient();
            try
            {
                await client.ConnectAsync(IPAddress.Loopback, port);
                return new Designer(client);
            }
            catch (SocketException) when (DateTime.UtcNow < deadline)
            {
                client.Dispose();
                await Task.Delay(100);
            }
        }
    }

    private sealed class Designer : IDisposable
    {
        private readonly TcpClient _client;
        private readonly StreamReader _reader;
        private readonly StreamWriter _writer;
        private int _id;
        private readonly Queue<JObject> _passed = new();

        public Designer(TcpClient client)
        {
            _client = client;
            _reader = new StreamReader(client.GetStream());
            _writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
        }

        public Task SendAsync(JObject line) => _writer.WriteLineAsync(line.ToString(Formatting.None));

        public async Task<JObject> ReadAsync() => _passed.Count > 0 ? _passed.Dequeue() : await ReadLineAsync();

        private async Task<JObject> ReadLineAsync()
        {
            var line = await _reader.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(20));
            return line == null ? null : JObject.Parse(line);
        }

        /// <summary>The agent's callbacks may come before the answer (a start answers at once, its run goes on): they are kept for ReadAsync.</summary>
        public async Task<JObject> CallAsync(string method, params object[] args)
        {
            var id = ++_id;
            await SendAsync(new JObject { ["Id"] = id, ["Endpoint"] = "IRobotExecutorProxyTcpServer", ["Method"] = method, ["Args"] = JArray.FromObject(args) });
            JObject reply;
            while ((reply = await ReadLineAsync()) != null && (int?)reply["Id"] != id)
            {
                _passed.Enqueue(reply);
            }
            return reply;
        }

        public Task<JObject> ConnectAsync(string password, params string[] versions) =>
            CallAsync("ConnectAsync", new { Password = password, Culture = "en", SupportedProtocolVersions = versions });

        public void Dispose() => _client.Dispose();
    }

    [Fact]
    public async Task Enable_agent_refuses_a_wrong_password_and_its_start_and_an_unshared_protocol_and_connects_a_designer()
    {
        using var designer = await EnableAsync("--password", "secret");

        Assert.Contains("Incorrect password", (string)(await designer.ConnectAsync("wrong", "2.0.0"))["Error"]);
        // A refused connection runs nothing.
        Assert.Contains("Incorrect password", (string)(await designer.CallAsync("StartAsync", new { MasterJobId = Guid.NewGuid() }))["Error"]);
        Assert.Contains("not compatible with requested protocol version", (string)(await designer.ConnectAsync("secret", "1.0.1"))["Error"]);
        var connected = await designer.ConnectAsync("secret", "1.0.1", "2.0.0");
        Assert.Null(connected["Error"]);
        Assert.Equal("2.0.0", (string)connected["Result"]["ProtocolVersion"]);
    }

    [Fact]
    public async Task Enable_agent_downloads_the_project_restores_its_packages_and_reports_the_run()
    {
        var feed = Directory.CreateDirectory(Path.Combine(_temp, "feed")).FullName;
        using (var package = ZipFile.Open(Path.Combine(feed, "made.activities.1.0.0.nupkg"), ZipArchiveMode.Create))
        {
            Write(package, "Made.Activities.nuspec", "<?xml version=\"1.0\"?><package xmlns=\"http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd\"><metadata><id>Made.Activities</id><version>1.0.0</version><authors>a</authors><description>d</description></metadata></package>");
            Write(package, "lib/net6.0/Made.Activities.dll", "MZ");
        }
        var project = new MemoryStream();
        using (var zip = new ZipArchive(project, ZipArchiveMode.Create, true))
        {
            Write(zip, "project.json", "{\"Name\":\"Made\",\"Dependencies\":{\"Made.Activities\":\"[1.0.0]\"}}");
            Write(zip, "Main.xaml", "<Activity />");
        }

        using var designer = await EnableAsync();
        Assert.Null((await designer.ConnectAsync("", "2.0.0"))["Error"]);
        var start = await designer.CallAsync("StartAsync", new
        {
            MasterJobId = Guid.NewGuid(),
            JobModel = new
            {
                ProjectName = "Made",
                RootProjectDirectory = @"C:\remote\Made",
                WorkflowFilePath = @"C:\remote\Made\Main.xaml",
                InstallResult = new { Assemblies = new[] { @"D:\libs\Extra.dll" }, Packages = new[] { new { Id = "Made.Activities", Version = "1.0.0" } }, Success = true },
            },
            CompilationFolderPath = @"C:\remote\Made\.local",
        });
        Assert.True((bool)start["Result"]);

        var logs = new List<string>();
        var files = new List<string>();
        JObject configured = null, completed = null;
        while (completed == null)
        {
            var line = await designer.ReadAsync();
            Assert.NotNull(line);
            var args = (JArray)line["Args"];
            object result = null;
            switch ((string)line["Callback"])
            {
                case "OnLogReceived": logs.Add((string)args[0]["Argument"]["Message"]); break;
                case "Configure": configured = (JObject)args[0]; break;
                case "GetProject": result = Convert.ToBase64String(project.ToArray()); break;
                case "GetFile": files.Add((string)args[0]); result = Convert.ToBase64String(Encoding.ASCII.GetBytes("MZ")); break;
                case "GetPeerNugetFeeds": result = new[] { feed }; break;
                case "OnExecutionCompleted": completed = (JObject)args[0]["Argument"]; break;
            }
            if (line["CallbackId"] != null)
            {
                await designer.SendAsync(new JObject { ["CallbackId"] = line["CallbackId"], ["Result"] = result == null ? JValue.CreateNull() : JToken.FromObject(result) });
            }
        }

        // The remote project folder is rebased onto a local one, where the workflow then lies.
        var local = (string)configured["JobModel"]["RootProjectDirectory"];
        Assert.StartsWith(_temp, local);
        Assert.Equal(Path.Combine(local, "Main.xaml"), (string)configured["JobModel"]["WorkflowFilePath"]);
        // An assembly from outside the project is fetched from the designer by its remote path.
        Assert.Equal(new[] { "D:/libs/Extra.dll" }, files);
        Assert.Equal(new[] { "Setting up Agent...", "Downloading project", "Project downloaded", "Downloading assemblies", "Assemblies downloaded", "Restoring packages", "Packages restored" }, logs);
        Assert.Equal("Faulted", (string)completed["Status"]);
    }

    private static void Write(ZipArchive zip, string name, string text)
    {
        using var writer = new StreamWriter(zip.CreateEntry(name).Open());
        writer.Write(text);
    }

    /// <summary>The robot service's call after the server's address, that the proxy's stand-in refuses.</summary>
    private const string AskedForTheHubSettings = nameof(IStudioAgentOperations) + "." + nameof(IStudioAgentOperations.GetSignalRConnectionSettings);

    /// <summary>
    /// The robot service (part 111) serves its pipe in this process's temporary folder; the agent
    /// finds it through a link in its own.
    /// </summary>
    [Fact]
    public void Robot_agent_checks_its_job_arguments_then_asks_the_robot_service_for_the_server()
    {
        string Run(object jobArgs)
        {
            var encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(jobArgs)));
            var agent = Start("robot", "--jobArgs", encoded, "--jobId", Guid.NewGuid().ToString());
            var output = agent.StandardOutput.ReadToEndAsync();
            var error = agent.StandardError.ReadToEnd();
            Assert.True(agent.WaitForExit(20000));
            Assert.NotEqual(0, agent.ExitCode);
            return error + output.Result;
        }

        Assert.Contains("Signalr agent missing session id", Run(new { SessionId = "" }));
        Assert.Contains("Signalr agent missing protocol versions", Run(new { SessionId = "s1" }));
        Assert.Contains("No common protocol version found. Received protocols: 9.9", Run(new { SessionId = "s1", SupportedProtocolVersions = new[] { "9.9" } }));
        var valid = new { SessionId = "s1", SupportedProtocolVersions = new[] { "2.2" } };
        // No robot service runs: asking it for the server's address fails to connect.
        Assert.Contains(typeof(IOException).FullName, Run(valid));

        var service = new UiPath.Service.Host.RobotNTService();
        Assert.True(service.Start(null));
        try
        {
            const string pipe = "CoreFxPipe_RobotServices";
            File.CreateSymbolicLink(Path.Combine(_temp, pipe), Path.Combine(Path.GetTempPath(), pipe));
            // The service gives the address; the agent goes on to the hub's settings.
            Assert.Contains(AskedForTheHubSettings, Run(valid));
        }
        finally
        {
            service.Stop(null);
        }
    }

    [Fact]
    public void Robot_agent_runs_a_packaging_job_whose_checks_give_its_result_code_and_result_line()
    {
        (int Code, JObject Result) Run(object jobArgs)
        {
            var encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(jobArgs)));
            var agent = Start("robot", "--jobArgs", encoded, "--jobId", Guid.NewGuid().ToString());
            var output = agent.StandardOutput.ReadToEndAsync();
            agent.StandardError.ReadToEnd();
            Assert.True(agent.WaitForExit(20000));
            return (agent.ExitCode, JObject.Parse(output.Result.Trim().Split('\n').Last()));
        }

        Assert.Equal(101, Run(new { Command = "Pack" }).Code);
        Assert.Equal(102, Run(new { Command = "Pack", ProjectId = "p1" }).Code);
        Assert.Equal(103, Run(new { Command = "Pack", ProjectId = "p1", SupportedProtocolVersions = new[] { "9.9" } }).Code);
        // No robot service runs here: a job that passes the checks stops at asking it for the server.
        var unreachable = Run(new { Command = "Pack", ProjectId = "p1", SupportedProtocolVersions = new[] { "1.0" } });
        Assert.Equal((110, false), (unreachable.Code, (bool)unreachable.Result["Success"]));
    }

    [Fact]
    public void Assembly_paths_under_the_project_become_relative_forward_slash_paths()
    {
        Assert.Equal("lib/net6.0/a.dll", DebugSignalrProtocolAdapterLatest.NormalizeAssemblyPath(@"C:\proj\lib\net6.0\a.dll", @"C:\proj"));
        Assert.Equal("lib/a.dll", DebugSignalrProtocolAdapterLatest.NormalizeAssemblyPath(@"c:\PROJ\lib\a.dll", @"C:\proj\"));
        Assert.Equal(@"C:\projects\a.dll", DebugSignalrProtocolAdapterLatest.NormalizeAssemblyPath(@"C:\projects\a.dll", @"C:\proj"));
    }
}
