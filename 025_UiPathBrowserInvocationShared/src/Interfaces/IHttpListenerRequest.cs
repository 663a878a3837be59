/*
 * Exposes the read side of an incoming HTTP request through an interface, so code can read
 * headers, query string, cookies, URL, method and body without depending on a concrete listener.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace UiPath.BrowserInvocation.Shared.Interfaces
{
    public interface IHttpListenerRequest
    {
        NameValueCollection Headers { get; }
        NameValueCollection QueryString { get; }
        Uri Url { get; }
        /// <summary>
        /// The raw request body; text read from it should be decoded with ContentEncoding.
        /// </summary>
        Stream InputStream { get; }
        Encoding ContentEncoding { get; }
        CookieCollection Cookies { get; }
        string UserAgent { get; }
        string HttpMethod { get; }
    }
}
