using System;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// The settings an API accessor reads: where the service is and the bearer token it sends.
    /// </summary>
    public interface IReadableConfiguration
    {
        Uri BasePath { get; }

        string AccessToken { get; }
    }
}
