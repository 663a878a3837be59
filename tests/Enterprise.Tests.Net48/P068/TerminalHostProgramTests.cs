using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Enterprise.Tests.P068
{
    /// <summary>
    /// Starts the terminal host program (part 228 over 068) as its callers do, with a dependency
    /// folder, and calls its service over the named pipe that it opens for its process id.
    /// </summary>
    public class TerminalHostProgramTests
    {
        private static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UiPath.Terminal.Host.228.exe");

        private static Process Start(string args)
        {
            var mono = Type.GetType("Mono.Runtime") != null;
            return Process.Start(new ProcessStartInfo(mono ? "mono" : Exe, (mono ? "\"" + Exe + "\" " : "") + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
        }

        private sealed class Client : IDisposable
        {
            private readonly NamedPipeClientStream _pipe;
            private readonly StreamReader _reader;
            private readonly StreamWriter _writer;
            private int _id;

            public Client(int processId)
            {
                _pipe = new NamedPipeClientStream(".", "TerminalHost_" + processId, PipeDirection.InOut);
                _pipe.Connect(20000);
                _reader = new StreamReader(_pipe);
                _writer = new StreamWriter(_pipe) { AutoFlush = true };
            }

            public void Send(string method, params object[] args) =>
                _writer.WriteLine(new JObject { ["Id"] = ++_id, ["Endpoint"] = "ITerminalService", ["Method"] = method, ["Args"] = JArray.FromObject(args) }.ToString(Newtonsoft.Json.Formatting.None));

            public JObject Read() => JObject.Parse(_reader.ReadLine());

            public JToken Call(string method, params object[] args)
            {
                Send(method, args);
                var reply = Read();
                Assert.Null(reply["Error"]);
                return reply["Result"];
            }

            public void Dispose() => _pipe.Dispose();
        }

        [Fact]
        public void The_host_serves_terminal_calls_and_reports_the_connection_through_callbacks()
        {
            var host = Start("\"" + AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + "\"");
            try
            {
                using (var client = new Client(host.Id))
                {
                    Assert.True((bool)client.Call("Ping"));
                    Assert.Equal(2, (int)JObject.Parse((string)client.Call("GetText", new { }))["ResultCode"]);

                    // No emulator of this vendor is installed: the host says so through the
                    // callback as well as in the answer.
                    client.Send("Connect", new { ProviderType = "BlueZone" }, new { Timeout = 1000 });
                    var starting = client.Read();
                    var failed = client.Read();
                    var answer = client.Read();
                    Assert.Equal("ConnectionChanged", (string)starting["Callback"]);
                    Assert.Equal(new[] { 0, 0 }, starting["Args"].ToObject<int[]>());
                    Assert.Equal(new[] { 3, 5 }, failed["Args"].ToObject<int[]>());
                    Assert.Equal(5, (int)answer["Result"]);

                    // A host serves one connection for its life.
                    Assert.Equal(3, (int)client.Call("Connect", new { ProviderType = "UiPathTT" }, new { }));
                    Assert.Equal(4, (int)client.Call("SendKeys", "abc", new { }));

                    Assert.Equal(0, (int)client.Call("Shutdown", new { }));
                }
                Assert.True(host.WaitForExit(20000));
            }
            finally
            {
                if (!host.HasExited)
                    host.Kill();
            }
        }

        [Fact]
        public void Without_dependency_folders_the_host_exits_with_an_error()
        {
            var host = Start("");
            try
            {
                Assert.True(host.WaitForExit(20000));
                Assert.Equal(1, host.ExitCode);
            }
            finally
            {
                if (!host.HasExited)
                    host.Kill();
            }
        }
    }
}
