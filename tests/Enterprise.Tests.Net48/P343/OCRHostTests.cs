using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UiPath.OCR.Host.Service;
using UiPath.Vision.Host.Shared;
using UiPath.Vision.Hosting;
using UiPath.Vision.Hosting.Service;
using UiPath.Vision.OCR;
using Xunit;

namespace Enterprise.Tests.P343
{
    public class OCRHostTests
    {
        /// <summary>A one-request text-detection service on 127.0.0.1 that records what it was sent.</summary>
        private sealed class FakeTextService : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public string Url { get; }
            public string Body, ApiKey;

            public FakeTextService(string responseJson)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = "http://127.0.0.1:" + port + "/v1/images:annotate/";
                _listener.Prefixes.Add(Url);
                _listener.Start();
                Task.Run(() =>
                {
                    var context = _listener.GetContext();
                    using (var reader = new StreamReader(context.Request.InputStream))
                        Body = reader.ReadToEnd();
                    ApiKey = context.Request.Headers["X-Api-Key"];
                    var bytes = Encoding.UTF8.GetBytes(responseJson);
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                });
            }

            public void Dispose() => _listener.Close();
        }

        private static OCRInput Input(string endpoint)
        {
            var image = new Bitmap(20, 10);
            image.SetResolution(96, 96);
            return new OCRInput(image, new OCROptions
            {
                Language = "fr",
                EngineOptions = "{\"Endpoint\":\"" + endpoint + "\",\"ApiKey\":\"secret\"}",
            });
        }

        [Fact]
        public async Task Scrape_RunsTheScreenOcrEngineAgainstTheService()
        {
            using (var service = new FakeTextService("{\"responses\":[{\"textAnnotations\":[{\"description\":\"Bonjour\",\"confidence\":0.9}]}]}"))
            using (var input = Input(service.Url))
            {
                var output = await new OCRHostService().ScrapeAsync(input);

                Assert.Equal("Bonjour", output.Text);
                Assert.Equal(90, output.Confidence, 0);
                Assert.Equal("secret", service.ApiKey);
                Assert.Contains("\"TEXT_DETECTION\"", service.Body);
                Assert.Contains("\"languageHints\":[\"fr\"]", service.Body);
            }
        }

        [Fact]
        public async Task Scrape_EngineError_BecomesAFaultNamingTheCode()
        {
            using (var service = new FakeTextService("{\"responses\":[{\"error\":{\"code\":3,\"message\":\"Bad image data.\"}}]}"))
            using (var input = Input(service.Url))
            {
                var fault = await Assert.ThrowsAsync<FaultException>(() => new OCRHostService().ScrapeAsync(input));
                Assert.Equal("Bad image data.", fault.Message);
            }
        }

        [Fact]
        public void Launch_WithoutProcessId_Refuses()
        {
            Assert.Throws<InvalidOperationException>(() => HostLauncher.Launch(typeof(OCRHostService), "."));
        }

        [Fact]
        public void Client_StartsAHostAndHandsOutAProxy()
        {
            var client = new LocalHostClient("UiPath.OCR.Host32.exe");
            var proxy = client.CreateServiceProxy();
            Assert.True(proxy.Ping());
            proxy.Shutdown();
        }
    }
}
