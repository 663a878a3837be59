/*
 * Reads an HTTP header value by header name.
 */
namespace UiPath.Orchestrator.Core.Web
{
    public interface IHttpHeadersProvider
    {
        string GetValue(string headerName);
    }
}
