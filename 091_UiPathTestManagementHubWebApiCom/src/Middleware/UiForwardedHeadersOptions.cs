/*
 * Extends ForwardedHeadersOptions with a ForwardedHeaders property of type UiForwardedHeaders,
 * which can also carry the XForwardedPathBase flag.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.HttpOverrides;

namespace UiPath.TestManagementHub.WebApiCommon.Middleware;

public class UiForwardedHeadersOptions : ForwardedHeadersOptions
{
    private UiForwardedHeaders _forwardedHeadersWithPathBase;

    /// <summary>
    /// This property hides the base one, so code reading through a ForwardedHeadersOptions
    /// reference sees only the stripped value.
    /// </summary>
    public new UiForwardedHeaders ForwardedHeaders
    {
        get => _forwardedHeadersWithPathBase;
        set
        {
            _forwardedHeadersWithPathBase = value;

            // Strip our X-Forwarded-PathBase header because it is not compatible with any other value
            var stripped = _forwardedHeadersWithPathBase & ~UiForwardedHeaders.XForwardedPathBase;
            // The enum cast is numeric. For example, XForwardedFor | XForwardedPathBase is kept
            // whole here, but only the XForwardedFor bits reach the base.
            base.ForwardedHeaders = (ForwardedHeaders)stripped;
        }
    }

    public UiForwardedHeadersOptions() : base() { }
}
