/*
 * Asks an Orchestrator server which API versions it supports by sending a GET to its OData
 * metadata endpoint and reading the comma-separated api-supported-versions response header into a
 * list of Version values. Any exception along the way is caught by the outer handler, including an
 * error status, a missing or empty header, an entry that cannot be parsed, or cancellation. In
 * each of these cases the caller receives null instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Activities.System.Properties;
using UiPath.Core.Activities;

namespace UiPath.Activities.System.CredentialManager.OrchestratorClient
{
    internal class OrchestratorVersionGetter : IOrchestratorVersionGetter
    {
        private const string OdataMetadataUrl = "/odata/$metadata";
        private const int DefaultTimeoutInMs = 30000;

        public async Task<List<Version>> GetSupportedApiVersions(string orchestratorUri, int timeoutInMs, CancellationToken ct)
        {
            List<Version> versions = null;
            try
            {
                // A zero or negative timeout falls back to the default, so a call with 0 waits up
                // to 30000 ms.
                if (timeoutInMs <= 0)
                {
                    timeoutInMs = DefaultTimeoutInMs;
                }

                var uriToCall = orchestratorUri + OdataMetadataUrl;
                using (var httpClient = HttpClientFactory.Create(timeoutInMs))
                using (var requestMessage = new HttpRequestMessage(HttpMethod.Get, new Uri(uriToCall)))
                {
                    using (var responseMessage = await httpClient.SendAsync(requestMessage, ct))
                    {
                        await responseMessage.OrchestratorEnsureStatusCodeAsync();
                        ct.ThrowIfCancellationRequested();

                        try
                        {
                            // HttpHeaders.GetValues throws when the header is absent, and only its
                            // first value is used, so a header of "1.0,2.0" yields the versions
                            // 1.0 and 2.0.
                            var rawHeaderValue = responseMessage.Headers.GetValues("api-supported-versions").FirstOrDefault();
                            if (string.IsNullOrEmpty(rawHeaderValue))
                            {
                                throw new NotSupportedException(UiPath_System_Activities.RobotEmptyApiVersionsException);
                            }

                            versions = rawHeaderValue.Split(',').Select(Version.Parse).ToList();
                            if (versions.Count == 0)
                            {
                                throw new NotSupportedException(UiPath_System_Activities.RobotEmptyApiVersionsException);
                            }

                            return versions;
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return versions;
        }
    }
}
