/*
 * Read-only adapter that exposes through IHttpListenerRequest the parts of HttpListenerRequest
 * that handlers use. Every property reads through to the wrapped request on each access, so the
 * wrapper holds no state besides the reference.
 */
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using UiPath.BrowserInvocation.Shared.Interfaces;

namespace UiPath.BrowserInvocation.Shared.Impl
{
    public class HttpListenerRequestWrapper : IHttpListenerRequest
    {
        private readonly HttpListenerRequest _httpListenerRequest;
        public NameValueCollection Headers { get => _httpListenerRequest.Headers; }
        public NameValueCollection QueryString => _httpListenerRequest.QueryString;
        public System.IO.Stream InputStream => _httpListenerRequest.InputStream;
        public System.Text.Encoding ContentEncoding => _httpListenerRequest.ContentEncoding;
        public System.Uri Url => _httpListenerRequest.Url;
        public CookieCollection Cookies => _httpListenerRequest.Cookies;
        public string UserAgent => _httpListenerRequest.UserAgent;
        public string HttpMethod => _httpListenerRequest.HttpMethod;

        public HttpListenerRequestWrapper(HttpListenerRequest httpListenerRequest)
        {
            // Not null-checked; a null request only fails when a property is first read.
            _httpListenerRequest = httpListenerRequest;
        }
    }
}
