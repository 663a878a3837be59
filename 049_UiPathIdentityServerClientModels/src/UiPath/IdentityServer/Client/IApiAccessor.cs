using System;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// What every API accessor exposes: its configuration, base path and exception factory.
    /// </summary>
    public interface IApiAccessor
    {
        IReadableConfiguration Configuration { get; set; }

        Uri GetBasePath();

        ExceptionFactory ExceptionFactory { get; set; }
    }
}
