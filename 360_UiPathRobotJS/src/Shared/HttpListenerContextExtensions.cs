using System.Text;
using Newtonsoft.Json;
using UiPath.BrowserInvocation.Shared.Utilities;
using UiPath.RobotJS.Shared.Interfaces;

namespace UiPath.RobotJS.Shared;

public static class HttpListenerContextExtensions
{
    /// <summary>
    /// The calling site: its Origin header, else the scheme and host of its Referer.
    /// </summary>
    public static string GetDomain(this IHttpListenerContext context) => context.Request.Headers.GetOrigin();

    public static string GetConsentCode(this IHttpListenerContext context) => context.Request.QueryString[Constants.CONSENT_CODE];

    public static string GetUiPathToken(this IHttpListenerContext context) => context.Request.Headers[Constants.UIPATH_TOKEN];

    /// <summary>
    /// Answers 200 with the value as JSON, readable by the calling site.
    /// </summary>
    public static void Ok(this IHttpListenerContext context, object value)
    {
        SetCorsHeaders(context);
        var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
        context.Response.StatusCode = 200;
        context.Response.ContentType = Constants.APPLICATION_JSON;
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
    }

    internal static void SetCorsHeaders(IHttpListenerContext context)
    {
        context.Response.AddHeader(Constants.ALLOW_ORIGIN, context.GetDomain());
        context.Response.AddHeader(Constants.ALLOW_CREDS, bool.TrueString.ToLower());
        context.Response.AddHeader(Constants.EXPOSE_HEADERS, Constants.UIPATH_TOKEN);
        context.Response.AddHeader(Constants.ALLOW_HEADERS, Constants.UIPATH_TOKEN);
    }
}
