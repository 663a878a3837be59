using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Principal;
using System.Text;
using UiPath.BrowserInvocation.Shared.Interfaces;

namespace Enterprise.Tests.P080
{
    /// <summary>A made request to a browser-invocation handler, with the answer that it writes.</summary>
    public class MadeContext : UiPath.RobotJS.Shared.Interfaces.IHttpListenerContext, IHttpListenerRequest, IHttpListenerResponse
    {
        private readonly MemoryStream _body = new MemoryStream();

        public MadeContext(string query = "", string user = null, string body = "")
        {
            Request = this;
            Response = this;
            User = user == null ? null : new GenericPrincipal(new GenericIdentity(user), null);
            Url = new Uri("http://127.0.0.1/handler/?" + query);
            foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                QueryString[Uri.UnescapeDataString(pair.Split('=')[0])] = Uri.UnescapeDataString(pair.Split('=')[1]);
            InputStream = new MemoryStream(Encoding.UTF8.GetBytes(body));
        }

        public IHttpListenerRequest Request { get; set; }
        public IHttpListenerResponse Response { get; set; }
        public IPrincipal User { get; set; }

        public NameValueCollection Headers { get; } = new NameValueCollection();
        public NameValueCollection QueryString { get; } = new NameValueCollection();
        public Uri Url { get; }
        public Stream InputStream { get; }
        public Encoding ContentEncoding => Encoding.UTF8;
        public CookieCollection Cookies { get; set; } = new CookieCollection();
        public string UserAgent => null;
        public string HttpMethod => "GET";

        public NameValueCollection ResponseHeaders { get; } = new NameValueCollection();
        public void AddHeader(string name, string value) => ResponseHeaders.Add(name, value);
        public void AppendHeader(string name, string value) => ResponseHeaders.Add(name, value);
        public void SetCookie(Cookie cookie) => Cookies.Add(cookie);
        public void Close() { }
        public long ContentLength64 { get; set; }
        public Stream OutputStream => _body;
        public int StatusCode { get; set; } = 200;
        public string ContentType { get; set; }

        public string Body => Encoding.UTF8.GetString(_body.ToArray());
    }
}
