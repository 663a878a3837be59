/*
 * Creates preconfigured HttpClient instances and maps each EnvironmentVersion to its semantic
 * proxy URL. The static constructor widens the process-wide TLS settings before any client is
 * built, and CreateHttpClient sets a base address only when an environment is passed.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using UiPath.Semantic.Activities.Enums;


namespace UiPath.Semantic.Activities.Services
{
	internal static class HttpClientUtils
    {
        public const string ServicePath = "/semanticproxy_/api/";
        private const string EndpointTemplate = "https://{0}.service.example" + ServicePath;

        /// <summary>
        /// Alpha and Staging use their lowercased enum names as the host label, Production uses
        /// "cloud", and Local points at port 7071 on localhost.
        /// </summary>
        private static readonly Dictionary<EnvironmentVersion, string> s_envVersions =
          new Dictionary<EnvironmentVersion, string>
          {
              [EnvironmentVersion.Alpha] =
              string.Format(EndpointTemplate, EnvironmentVersion.Alpha.ToString().ToLower()),
              [EnvironmentVersion.Staging] =
              string.Format(EndpointTemplate, EnvironmentVersion.Staging.ToString().ToLower()),
              [EnvironmentVersion.Production] =
              string.Format(EndpointTemplate, "cloud"),
              [EnvironmentVersion.Local] =
              "http" + Uri.SchemeDelimiter + "localhost:7071/api/",
          };

        /// <summary>
        /// ORs the flags into the process-wide ServicePointManager setting, keeping any protocols
        /// already enabled.
        /// </summary>
        static HttpClientUtils() =>
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12 |
              SecurityProtocolType.Tls11;

        public static HttpClient CreateHttpClient(EnvironmentVersion? environment = null)
        {
            var client = new HttpClient();
            client.DefaultRequestHeaders.Add("Connection", "Keep-Alive");
            // Requests that run longer than 100 seconds are cancelled by HttpClient.
            client.Timeout = TimeSpan.FromSeconds(100);

            HttpClient httpClient = client;
            httpClient.DefaultRequestHeaders.Accept
                .Add(new MediaTypeWithQualityHeaderValue("application/json"));

            if (environment.HasValue)
            {
                httpClient.BaseAddress = new Uri(GetProxyUrl(environment.Value));
            }

            return httpClient;
        }

        public static string GetProxyUrl(EnvironmentVersion environment)
            => s_envVersions[environment];
    }
}
