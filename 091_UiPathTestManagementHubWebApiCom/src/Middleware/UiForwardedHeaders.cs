using System;

namespace UiPath.TestManagementHub.WebApiCommon.Middleware;

// This is intended to be a drop-in replacement with Microsoft.AspNetCore.HttpOverrides.ForwardedHeaders
[Flags]
public enum UiForwardedHeaders
{
    /// <summary>
    /// A flags enum, so values combine. All sets every bit and None sets none.
    /// </summary>
    None = 0,
    /// <summary>
    /// Only the last proxy in the request chain.
    /// Example: "for=12.34.56.78"
    /// </summary>
    XForwardedFor = 1 << 0,

    /// <summary>
    /// Non-standard.
    /// Only the last proxy in the request chain.
    /// Example: "host=contoso.com"
    /// </summary>
    XForwardedHost = 1 << 1,

    /// <summary>
    /// Non-standard.
    /// Only the last proxy in the request chain.
    /// Example: "proto=https"
    /// </summary>
    XForwardedProto = 1 << 2,

    /// <summary>
    /// Non-standard.
    /// Only the last proxy in the request chain.
    /// Example: "pathbase=/app"
    /// </summary>
    XForwardedPathBase = 1 << 3,

    /// <summary>
    /// Any new header flag must also be added here, or All will not include it.
    /// </summary>
    All = XForwardedFor | XForwardedHost | XForwardedProto | XForwardedPathBase,
}
