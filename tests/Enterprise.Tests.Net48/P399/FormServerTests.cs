using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading.Tasks;
using H.Formatters;
using H.Pipes;
using Newtonsoft.Json.Linq;
using UiPath.Form.ActivityLibrary.Contracts;
using UiPath.Form.Host.Local;
using Xunit;

namespace Enterprise.Tests.P399
{
    /// <summary>
    /// The form host's server is one per process, on the pipe that the activities' client opens
    /// with the host's process id; these tests share it, so they stay in one class. The JS binding
    /// modules that call it hold WPF types, which don't load under Mono: they are followed through
    /// the code.
    /// </summary>
    public class FormServerTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        [Fact]
        public async Task The_activities_side_hands_the_form_its_data_and_gets_the_submissions()
        {
            var server = FormServer.Instance;
            var received = new BlockingCollection<FormRealTimeDataModel>();
            using (var client = new PipeClient<FormRealTimeDataModel>("UiPath_Forms_NamedPipes_" + Process.GetCurrentProcess().Id, ".", null, new BinaryFormatter()))
            {
                client.MessageReceived += (sender, e) => received.Add(e.Message);
                await client.ConnectAsync();

                var initial = new JObject { ["schema"] = "{\"components\":[]}", ["renderOptions"] = new JObject { ["FormTheme"] = "dark" } };
                await client.WriteAsync(new FormRealTimeDataModel { InitialRenderData = initial.ToString() });
                var renderData = await Task.Run(() => server.GetInitialRenderData());
                Assert.Equal("dark", (string)renderData["renderOptions"]["FormTheme"]);

                // What the form pushes reaches the activities; what they send next is the
                // form's next data.
                server.PushMessage(new FormRealTimeDataModel { Data = "{\"name\":\"Ada\"}" });
                Assert.True(received.TryTake(out var pushed, Wait));
                Assert.Equal("{\"name\":\"Ada\"}", pushed.Data);
                Assert.False(pushed.IsFormClosed);

                var next = Task.Run(() => server.TakeDataMessage());
                await client.WriteAsync(new FormRealTimeDataModel { Data = "{\"name\":\"Grace\"}", RunDoBlockFirst = true });
                Assert.Equal("{\"name\":\"Grace\"}", await next);
                // The flag is set after the data is queued, on the pipe's thread.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => server.RunDoBlockFirst, Wait));

                // A form loaded hidden waits for the show request.
                var show = Task.Run(() => server.WaitForFormShow());
                await client.WriteAsync(new FormRealTimeDataModel { ShowWindow = true });
                Assert.True(show.Wait(Wait));
            }
        }
    }
}
