/*
 * Adapter that passes every property and call straight through to the wrapped
 * HttpListenerResponse, so handlers and the dispatcher write responses only through
 * IHttpListenerResponse.
 */
using System.IO;
using System.Net;
using UiPath.BrowserInvocation.Shared.Interfaces;

namespace UiPath.BrowserInvocation.Shared.Impl
{
    //Exposing a interface around HttpListenerResponse to avoid directly referring the underlying listener - To avoid dependency and make platform change easily.
    //For example, If we want to change listener from HttpListener to TcpListener - we can do it without having to make changes everywhere else.
    public class HttpListenerResponseWrapper : IHttpListenerResponse
    {
        private readonly HttpListenerResponse _httpListenerResponse;

        /// <summary>
        /// Status, headers and content length go out with the first write, so they must be set
        /// before writing, as AddResponse and the image handlers do.
        /// </summary>
        public Stream OutputStream => _httpListenerResponse.OutputStream;
        public int StatusCode { get=> _httpListenerResponse.StatusCode; set=> _httpListenerResponse.StatusCode = value; }
        public long ContentLength64 { get => _httpListenerResponse.ContentLength64; set => _httpListenerResponse.ContentLength64 = value; }
        public CookieCollection Cookies { get => _httpListenerResponse.Cookies; set => _httpListenerResponse.Cookies = value; }
        public string ContentType { get => _httpListenerResponse.ContentType; set => _httpListenerResponse.ContentType = value; }

        public HttpListenerResponseWrapper(HttpListenerResponse httpListenerResponse)
        {
            _httpListenerResponse = httpListenerResponse;
        }

        /// <summary>
        /// Replaces any existing value for this header name.
        /// </summary>
        public void AddHeader(string name, string value)
        {
            _httpListenerResponse.AddHeader(name, value);
        }

        public void SetCookie(Cookie cookie)
        {
            _httpListenerResponse.SetCookie(cookie);
        }

        /// <summary>
        /// Adds a further value to an existing header instead of replacing it, so two calls with
        /// the same name give a comma-joined value.
        /// </summary>
        public void AppendHeader(string name, string value)
        {
            _httpListenerResponse.AppendHeader(name, value);
        }

        /// <summary>
        /// Sends the response and releases the connection; later writes to it fail.
        /// </summary>
        public void Close()
        {
            _httpListenerResponse.Close();
        }
    }
}
