/*
 * Abstract base for Redmine HTTP clients that passes the client factory and client name to the
 * connector base.
 */
using System;
using System.Net.Http;

using Microsoft.Extensions.Logging;

using UiPath.TestManagementHub.Connectors.Api.Client;

namespace UiPath.TestManagementHub.RedmineApi;

public abstract class RedmineHttpClient : ConnectorHttpClient
{
    protected RedmineHttpClient(IHttpClientFactory clientFactory, string clientName) : base(clientFactory, clientName)
    {
    }

    /// <summary>
    /// Reading BaseUrl throws unless a subclass overrides it.
    /// </summary>
    protected override string BaseUrl => throw new NotImplementedException();
}
