/*
 * Describes how the service reaches Orchestrator, either as a URL plus machine key with an
 * optional client secret or pre-issued token, or as a single connection string. Both types
 * validate the same way: IsValid checks the required fields, and Validate throws
 * InvalidOperationException with a resource message when that check fails. IsTheSameAs lets
 * callers detect whether new credentials differ from the current connection.
 */
using System;
using System.Collections.Generic;
using UiPath.Shared;
using SrvRes = UiPath.Service.Api.Properties.Resources;

namespace UiPath.Models.Service
{
    public sealed class ConnectionInfo : IConnectionInfo
    {
        public string ServerUrl { get; }
        public string MachineKey { get; }
        public string BaseServiceUrl { get; set; }
        public string ClientSecret { get; }
        public string PreIssuedMachineAccessToken { get; init; }
        public string ApiVersionsOverride { get; init; }

        /// <summary>
        /// The serverless job that this connection is made for; null for a robot's own connection.
        /// </summary>
        public Guid? ServerlessJobId { get; init; }
        public string UnattendedUserToken { get; init; }
        public bool DisableSignalR { get; init; }

        /// <summary>
        /// Server addresses to reach under another address: each key is replaced by its value.
        /// </summary>
        public Dictionary<string, string> RewriteUrls { get; init; }
        /// <summary>
        /// Any non-blank secret or token switches the auth mode; whitespace-only values count as
        /// absent.
        /// </summary>
        public bool UseClientCredentials => !ClientSecret.IsNullOrWhiteSpace();
        public bool UsePreIssuedMachineAccessToken => !PreIssuedMachineAccessToken.IsNullOrWhiteSpace();

        public ConnectionInfo(string machineKey, string serverUrl, string clientSecret = null, string preIssuedMachineAccessToken = null)
        {
            MachineKey = machineKey;
            ServerUrl = serverUrl;
            ClientSecret = clientSecret;
            PreIssuedMachineAccessToken = preIssuedMachineAccessToken;
        }

        /// <summary>
        /// Secret and token are optional here; only the machine key and server URL must be
        /// non-blank.
        /// </summary>
        public bool IsValid() => !MachineKey.IsNullOrWhiteSpace() && !ServerUrl.IsNullOrWhiteSpace();

        public void Validate()
        {
            if (!IsValid())
            {
                throw new InvalidOperationException(SrvRes.OrchestratorAndKeyRequired);
            }
        }

        public bool IsTheSameAs(ConnectionInfo other) =>
            IsTheSameAs(other.ServerUrl, other.MachineKey, other.ClientSecret, other.PreIssuedMachineAccessToken);

        public bool IsTheSameAs(string orchestratorUrl, string machineKey, string clientSecret, string preIssuedMachineAccessToken)
        {
            // Credentials are compared first with string.Compare, which is case-sensitive and
            // treats two nulls as equal, so a null value and an empty value differ.
            if (string.Compare(PreIssuedMachineAccessToken, preIssuedMachineAccessToken) != 0)
            {
                return false;
            }
            if (string.Compare(ClientSecret, clientSecret) != 0)
            {
                return false;
            }
            if (string.Compare(MachineKey, machineKey) != 0)
            {
                return false;
            }

            var oldUri = new Uri(ServerUrl.TrimEnd('/'));
            var newUri = new Uri(orchestratorUrl.TrimEnd('/'));

            // HttpRequestUrl covers the scheme, host, port, path and query, and the comparison
            // ignores case, so differing fragments or user info do not matter.
            return Uri.Compare(oldUri, newUri, UriComponents.HttpRequestUrl, UriFormat.UriEscaped, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }

    public sealed class ConnectionInfoConnectionString : IConnectionInfo
    {
        public string ConnectionString { get; }

        public ConnectionInfoConnectionString(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public bool IsValid() => !ConnectionString.IsNullOrWhiteSpace();

        public void Validate()
        {
            if (!IsValid())
            {
                throw new InvalidOperationException(SrvRes.ConnectionStringRequired);
            }
        }

        /// <summary>
        /// A connection-string connection never reports a match, so any comparison treats it as
        /// changed.
        /// </summary>
        public bool IsTheSameAs(string orchestratorUrl, string machineKey, string clientSecret, string preIssuedMachineAccessToken) => false;
    }
}
