using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Enterprise.Tests.P054
{
    /// <summary>
    /// Starts the CV local server's host program (part 054, from its own build folder) as part 192's
    /// client does, with a process id, and calls its service over the named pipe named after that id.
    /// </summary>
    public class CVLocalServerHostTests
    {
        private static readonly string Exe = Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory.Replace(Path.Combine("tests", "Enterprise.Tests.Net48"), "054_UiPathCVLocalServer"),
            "UiPath.CVLocalServer.Host.exe");

        private static Process Start(object processId)
        {
            var mono = Type.GetType("Mono.Runtime") != null;
            var args = "\"" + AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + "\" " + processId;
            return Process.Start(new ProcessStartInfo(mono ? "mono" : Exe, (mono ? "\"" + Exe + "\" " : "") + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
        }

        private static JObject Call(StreamWriter writer, StreamReader reader, int id, string method, params object[] args)
        {
            writer.WriteLine(new JObject { ["Id"] = id, ["Endpoint"] = "IHostService", ["Method"] = method, ["Args"] = JArray.FromObject(args) }.ToString(Newtonsoft.Json.Formatting.None));
            return JObject.Parse(reader.ReadLine());
        }

        [Fact]
        public void The_host_refuses_to_start_without_a_process_id() => MonoExit.Twice(() =>
        {
            var host = Start("not-a-guid");
            MonoExit.Exited(host, 20000);
            Assert.NotEqual(0, host.ExitCode);
            Assert.Contains("Expected process id", host.StandardError.ReadToEnd() + host.StandardOutput.ReadToEnd());
        });

        [Fact]
        public void The_host_answers_pings_joins_split_images_and_exits_on_shutdown() => MonoExit.Twice(() =>
        {
            var processId = Guid.NewGuid();
            var host = Start(processId);
            try
            {
                using (var pipe = new NamedPipeClientStream(".", "UiPath.CV.Host.BrokerService_IHostService_" + processId, PipeDirection.InOut))
                {
                    pipe.Connect(20000);
                    var reader = new StreamReader(pipe);
                    var writer = new StreamWriter(pipe) { AutoFlush = true };

                    var ping = Call(writer, reader, 1, "Ping");
                    Assert.True(ping["Result"]?.Type == JTokenType.Boolean && (bool)ping["Result"], ping.ToString());

                    var id = Guid.NewGuid();
                    var first = new JObject { ["Id"] = id, ["Part"] = 1, ["NumberOfSplits"] = 2, ["FullImageDataLenth"] = 4, ["ImageDataSplit"] = Convert.ToBase64String(new byte[] { 1, 2 }) };
                    Assert.Null(Call(writer, reader, 2, "SendScrapeRequestAsync", first)["Error"]);

                    // The second slice completes the image; the models are not on this machine, or the
                    // processor lacks AVX2: either way the host answers for the joined request.
                    var second = new JObject { ["Id"] = id, ["Part"] = 2, ["NumberOfSplits"] = 2, ["FullImageDataLenth"] = 4, ["ImageDataSplit"] = Convert.ToBase64String(new byte[] { 3, 4 }) };
                    var reply = Call(writer, reader, 3, "ScrapeAsyncSplit", second);
                    Assert.True(reply["Error"] != null
                        ? reply["Error"].ToString().Contains("computer vision models are not available")
                        : (int)reply["Result"]["Error"] == 1, reply.ToString());

                    // A request whose slices are not all there is refused.
                    var lone = new JObject { ["Id"] = Guid.NewGuid(), ["Part"] = 1, ["NumberOfSplits"] = 3, ["FullImageDataLenth"] = 9, ["ImageDataSplit"] = Convert.ToBase64String(new byte[] { 1 }) };
                    Assert.Contains("Invalid number of split requests", Call(writer, reader, 4, "ScrapeAsyncSplit", lone)["Error"].ToString());

                    writer.WriteLine(new JObject { ["Id"] = 5, ["Endpoint"] = "IHostService", ["Method"] = "Shutdown", ["Args"] = new JArray() }.ToString(Newtonsoft.Json.Formatting.None));
                }

                MonoExit.Exited(host, 20000);
                Assert.Equal(1, host.ExitCode);
            }
            finally
            {
                if (!host.HasExited)
                {
                    host.Kill();
                }
            }
        });
    }
}
