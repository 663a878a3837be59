using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using H.Formatters;
using H.Pipes;
using UiPath.Form.ActivityLibrary.Contracts;
using UiPath.OutOfProcessUi.Common;
using UiPath.OutOfProcessUi.Common.Client;
using Xunit;

namespace Enterprise.Tests.P033
{
    /// <summary>
    /// The activities' side of an out-of-process form: the client talks to the form host over the
    /// host's pipe. Here the test plays the host on the pipe of a made-up host id.
    /// </summary>
    public class OutOfProcessFormClientTests : IDisposable
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        private readonly int _hostId = new Random().Next(100000, 900000);
        private readonly PipeServer<FormRealTimeDataModel> _host;
        private readonly BlockingCollection<FormRealTimeDataModel> _received = new BlockingCollection<FormRealTimeDataModel>();

        public OutOfProcessFormClientTests()
        {
            _host = new PipeServer<FormRealTimeDataModel>(string.Format(ServiceConfig.NamedPipeFormName, _hostId), new BinaryFormatter());
            _host.MessageReceived += (sender, e) => _received.Add(e.Message);
            _host.StartAsync().GetAwaiter().GetResult();
        }

        public void Dispose() => _host.Dispose();

        private FormRealTimeDataModel Next()
        {
            Assert.True(_received.TryTake(out var message, Wait));
            return message;
        }

        [Fact]
        public async Task Render_sends_the_form_to_the_host_passes_submissions_on_and_returns_the_closing_data()
        {
            var client = new MemoryMappedFormClient(Process.GetCurrentProcess(), _hostId);
            var submitted = new BlockingCollection<string>();
            string closedWith = null;
            client.OnFormSubmited += (sender, data) => submitted.Add(data);
            client.OnFormClosed += (sender, data) => closedWith = data;

            var render = Task.Run(() => client.RenderForm("{\"schema\":\"{}\"}"));
            Assert.Equal("{\"schema\":\"{}\"}", Next().InitialRenderData);

            await _host.WriteAsync(new FormRealTimeDataModel { Data = "{\"name\":\"Ada\"}" });
            Assert.True(submitted.TryTake(out var first, Wait));
            Assert.Equal("{\"name\":\"Ada\"}", first);
            Assert.False(render.IsCompleted);

            await _host.WriteAsync(new FormRealTimeDataModel { IsFormClosed = true, Data = "{\"name\":\"Grace\"}" });
            Assert.True(render.Wait(Wait));
            Assert.Equal("{\"name\":\"Grace\"}", render.Result);
            Assert.Equal("{\"name\":\"Grace\"}", closedWith);
            Assert.Equal(0, submitted.Count);
        }

        [Fact]
        public void An_attended_form_gets_its_data_updates_and_the_show_request()
        {
            var client = new MemoryMappedFormClient(Process.GetCurrentProcess(), _hostId);

            client.SetFormData("{\"InputDataJson\":{\"a\":1}}", runDoBlockFirst: true);
            var update = Next();
            Assert.Equal("{\"InputDataJson\":{\"a\":1}}", update.Data);
            Assert.True(update.RunDoBlockFirst);

            client.ShowWindow();
            var show = Next();
            Assert.True(show.ShowWindow);
            Assert.Null(show.Data);
        }

        [Fact]
        public void Waiting_for_a_form_ends_when_the_host_process_exits_without_an_answer()
        {
            using (var host = Process.Start(new ProcessStartInfo("sleep", "1") { UseShellExecute = false }))
            {
                var client = new MemoryMappedFormClient(host, _hostId);

                var init = Task.Run(() => client.InitFormAndWaitToShow("{\"schema\":\"{}\"}"));
                Assert.Equal("{\"schema\":\"{}\"}", Next().InitialRenderData);
                Assert.True(init.Wait(Wait));
                Assert.Null(init.Result);
            }
        }

        [Fact]
        public void Rendering_a_form_ends_when_the_host_process_exits_without_an_answer()
        {
            using (var host = Process.Start(new ProcessStartInfo("sleep", "1") { UseShellExecute = false }))
            {
                var client = new MemoryMappedFormClient(host, _hostId);

                var render = Task.Run(() => client.RenderForm("{\"schema\":\"{}\"}"));
                Assert.Equal("{\"schema\":\"{}\"}", Next().InitialRenderData);
                Assert.True(render.Wait(Wait));
                Assert.Null(render.Result);
            }
        }

        [Fact]
        public async Task The_client_reads_no_other_type_than_the_form_message_from_the_pipe()
        {
            using (var host = new PipeServer<object>(string.Format(ServiceConfig.NamedPipeFormName, _hostId + 1), new BinaryFormatter()))
            {
                var connected = new ManualResetEventSlim();
                host.ClientConnected += (sender, e) => connected.Set();
                await host.StartAsync();
                new MemoryMappedFormClient(Process.GetCurrentProcess(), _hostId + 1);
                Assert.True(connected.Wait(Wait));

                await host.WriteAsync(new OtherMessage());

                Assert.False(OtherMessage.Read.Wait(TimeSpan.FromSeconds(2)));
            }
        }

        [Serializable]
        private sealed class OtherMessage
        {
            public static readonly ManualResetEventSlim Read = new ManualResetEventSlim();

            [OnDeserialized]
            private void OnRead(StreamingContext context) => Read.Set();
        }

        [Fact]
        public void A_form_client_needs_the_host_program_beside_the_library()
        {
            var hostPath = Path.Combine(Path.GetDirectoryName(typeof(OutOfProcessUiCreator).Assembly.Location), ServiceConfig.GetServiceHostProcess());

            var error = Assert.Throws<FileNotFoundException>(() => new OutOfProcessUiCreator().GetFormClient(new[] { "/packages" }));

            Assert.Equal(hostPath, error.FileName);
        }
    }
}
