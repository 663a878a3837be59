/*
 * Exposes the write side of an HTTP response through an interface: headers, cookies, status code,
 * content type, length and body stream, finished by Close.
 */
using System.IO;
using System.Net;

namespace UiPath.BrowserInvocation.Shared.Interfaces
{
    public interface IHttpListenerResponse
    {
        void AddHeader(string name, string value);
        void SetCookie(Cookie cookie);
        void AppendHeader(string name, string value);
        void Close();
        long ContentLength64 { get; set; }
        Stream OutputStream { get; }
        int StatusCode { get; set; }
        CookieCollection Cookies { get; set; }
        string ContentType { get; set; }
    }
}
