using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Enterprise.Tests.P277
{
    /// <summary>
    /// Runs a command line through the tool's start, and makes the
    /// temporary project folders that the commands work on.
    /// </summary>
    internal sealed class CliHarness : IDisposable
    {
        public string Dir { get; } = Directory.CreateTempSubdirectory("p277").FullName;

        public void Dispose() => Directory.Delete(Dir, true);

        /// <summary>Runs the program's start; a failing command ends with its exit code 1.</summary>
        public static Task<int> Run(params string[] args) => Task.Run(() => UiPath.CommandLine.Core.Program.Main(args));

        public string Project(string name = "Proj", string version = "1.0.0", string dependencies = "{}", string main = "Main.xaml", string mainXaml = "<Activity />")
        {
            var folder = Directory.CreateDirectory(Path.Combine(Dir, name)).FullName;
            File.WriteAllText(Path.Combine(folder, "project.json"), $@"{{ ""name"": ""{name}"", ""projectVersion"": ""{version}"", ""main"": ""{main}"",
  ""schemaVersion"": ""4.0"", ""studioVersion"": ""23.10.0"", ""dependencies"": {dependencies},
  ""designOptions"": {{ ""projectProfile"": ""Development"", ""outputType"": ""Process"" }} }}");
            File.WriteAllText(Path.Combine(folder, "Main.xaml"), mainXaml);
            return folder;
        }
    }

    /// <summary>
    /// A server on 127.0.0.1 that answers the routes a test gives it and records every request.
    /// </summary>
    internal sealed class FakeServer : IDisposable
    {
        private readonly HttpListener _listener;
        private readonly List<(string Method, string Path, Func<string, (int Status, string Body)> Answer)> _routes = new();

        public FakeServer()
        {
            _listener = LoopbackPort.Http(out var url);
            Url = url;
            On("POST", "api/Account/Authenticate", _ => (200, @"{""result"":""token-1""}"));
            On("GET", "odata/Settings/GetAuthenticationSettings", _ => (200, "{}"));
            _ = Task.Run(Serve);
        }

        public string Url { get; }

        public List<(string Method, string PathAndQuery, string Body)> Requests { get; } = new();

        public FakeServer On(string method, string pathPrefix, Func<string, (int, string)> answer)
        {
            _routes.Insert(0, (method, pathPrefix, answer));
            return this;
        }

        public IEnumerable<string> Bodies(string method, string pathPrefix)
        {
            lock (Requests)
            {
                return Requests.Where(r => r.Method == method && r.PathAndQuery.StartsWith(pathPrefix)).Select(r => r.Body).ToList();
            }
        }

        public void Dispose() => _listener.Close();

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                var path = WebUtility.UrlDecode(context.Request.Url!.PathAndQuery.TrimStart('/'));
                var body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                lock (Requests)
                {
                    Requests.Add((context.Request.HttpMethod, path, body));
                }

                var route = _routes.FirstOrDefault(r => r.Method == context.Request.HttpMethod && path.StartsWith(r.Path));
                var (status, answer) = route.Answer is null ? (404, @"{""message"":""no such route""}") : route.Answer(path);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                var bytes = Encoding.UTF8.GetBytes(answer);
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            }
        }
    }
}
