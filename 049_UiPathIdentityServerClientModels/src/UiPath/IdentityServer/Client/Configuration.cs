using System;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Settings of the API accessors.
    /// </summary>
    public class Configuration : IReadableConfiguration
    {
        /// <summary>
        /// Any status of 400 or above becomes an <see cref="ApiException"/> carrying the status code.
        /// </summary>
        public static readonly ExceptionFactory DefaultExceptionFactory = (methodName, response) =>
        {
            var status = (int)response.Response.StatusCode;
            return status >= 400
                ? new ApiException(status, string.Format("Error calling {0}: {1}", methodName, response.Response.ReasonPhrase))
                : null;
        };

        public Uri BasePath { get; set; }

        public string AccessToken { get; set; }

        /// <summary>
        /// A value set in <paramref name="second"/> wins over the one in <paramref name="first"/>.
        /// </summary>
        public static IReadableConfiguration MergeConfigurations(IReadableConfiguration first, IReadableConfiguration second)
        {
            if (second == null) return first ?? GlobalConfiguration.Instance;

            return new Configuration
            {
                BasePath = second.BasePath ?? first?.BasePath,
                AccessToken = second.AccessToken ?? first?.AccessToken
            };
        }
    }
}
