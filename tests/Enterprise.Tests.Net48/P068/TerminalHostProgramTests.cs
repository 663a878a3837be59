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

            /// <summary>The answer to the last request; callbacks that come before it are left aside.</summary>
            public JObject Answer()
            {
                var line = Read();
                while (line["Callback"] != null)
                    line = Read();
                return line;
            }

            public JToken Call(string method, params object[] args)
            {
                Send(method, args);
                var reply = Answer();
                Assert.Null(reply["Error"]);
                return reply["Result"];
            }

            public void Dispose() => _pipe.Dispose();
        }

        [Fact]
        public void The_host_serves_terminal_calls_and_reports_the_connection_through_callbacks() => MonoExit.Twice(() =>
        {
            var host = Start("\"" + AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + "\"");
            try
            {
                using (var client = new Client(host.Id))
                {
                    Assert.True((bool)client.Call("Ping"));
                    Assert.Equal(2, (int)JObject.Parse((string)client.Call("GetText", new { }))["ResultCode"]);

                    // The host hands the caller's callback on: it hears that the connection is
                    // starting before the provider is asked; the answer is the provider's (no
                    // emulator of this vendor here: not available).
                    client.Send("Connect", new { ProviderType = "BlueZone" }, new { Timeout = 1000 });
                    var starting = client.Read();
                    Assert.Equal("ConnectionChanged", (string)starting["Callback"]);
                    Assert.Equal(new[] { 0, 0 }, starting["Args"].ToObject<int[]>());
                    Assert.Equal(5, (int)client.Answer()["Result"]);

                    // A host serves one connection for its life.
                    Assert.Equal(3, (int)client.Call("Connect", new { ProviderType = "UiPathTT" }, new { }));

                    client.Call("Shutdown", new { });
                }
                MonoExit.Exited(host, 20000);
            }
            finally
            {
                if (!host.HasExited)
                    host.Kill();
            }
        });

        [Fact]
        public void Without_dependency_folders_the_host_exits_with_an_error() => MonoExit.Twice(() =>
        {
            var host = Start("");
            try
            {
                MonoExit.Exited(host, 20000);
                Assert.Equal(1, host.ExitCode);
            }
            finally
            {
                if (!host.HasExited)
                    host.Kill();
            }
        });
    }
}
