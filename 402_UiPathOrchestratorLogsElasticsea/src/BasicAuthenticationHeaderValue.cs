using System;
using System.Net.Http.Headers;
using System.Text;

namespace UiPath.Orchestrator.Logs.Elasticsearch
{
    /// <summary>
    /// A Basic authorization header: the user name and password joined by a colon, UTF-8, base64.
    /// </summary>
    public class BasicAuthenticationHeaderValue : AuthenticationHeaderValue
    {
        public BasicAuthenticationHeaderValue(string userName, string password)
            : base("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{userName}:{password}")))
        {
        }
    }
}
