// Stand-in for Nancy's self-host: only the members the parts call, written from their callers.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Nancy.Bootstrapper;

namespace Nancy.Hosting.Self
{
    public class UrlReservations
    {
        /// <summary>Kept for the callers; HttpListener here needs no reservation.</summary>
        public bool CreateAutomatically { get; set; }
    }

    public class HostConfiguration
    {
        public UrlReservations UrlReservations { get; set; } = new UrlReservations();
    }

    /// <summary>
    /// Answers each request under the base addresses with the bootstrapper's route; an exception of
    /// a route is a 500 with its text.
    /// </summary>
    public class NancyHost : IDisposable
    {
        private readonly INancyBootstrapper _bootstrapper;
        private readonly Uri[] _baseUris;
        private HttpListener _listener;

        public NancyHost(INancyBootstrapper bootstrapper, HostConfiguration configuration, params Uri[] baseUris)
        {
            _bootstrapper = bootstrapper;
            _baseUris = baseUris;
        }

        public void Start()
        {
            _bootstrapper.Initialise();
            _listener = new HttpListener();
            foreach (var uri in _baseUris)
            {
                var prefix = uri.ToString();
                _listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
            }

            _listener.Start();
            Task.Run(ListenAsync);
        }

        public void Stop()
        {
            var listener = _listener;
            _listener = null;
            if (listener != null && listener.IsListening)
            {
                listener.Stop();
                listener.Close();
            }
        }

        public void Dispose() => Stop();

        private async Task ListenAsync()
        {
            var listener = _listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            Response response;
            try
            {
                var path = RelativePath(context.Request.Url);
                using (var body = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(body);
                    body.Position = 0;
                    var nancyContext = new NancyContext { Request = new Request(context.Request.HttpMethod, path, body) };
                    response = _bootstrapper.Handle(nancyContext);
                }
            }
            catch (Exception e)
            {
                response = e.ToString();
                response.StatusCode = HttpStatusCode.InternalServerError;
            }

            try
            {
                context.Response.StatusCode = (int)response.StatusCode;
                context.Response.ContentType = response.ContentType;
                response.Contents(context.Response.OutputStream);
            }
            finally
            {
                context.Response.Close();
            }
        }

        /// <summary>The request's path below the base address that it came in on.</summary>
        private string RelativePath(Uri url)
        {
            var path = url.AbsolutePath;
            var baseUri = _baseUris.FirstOrDefault(u => path.StartsWith(u.AbsolutePath.TrimEnd('/'), StringComparison.OrdinalIgnoreCase));
            var basePath = baseUri?.AbsolutePath.TrimEnd('/') ?? string.Empty;
            var relative = path.Substring(basePath.Length);
            return relative.StartsWith("/") ? relative : "/" + relative;
        }
    }
}
