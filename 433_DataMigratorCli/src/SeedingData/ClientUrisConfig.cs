/*
 * Data holder that pairs a client's id and name with its redirect, post-logout redirect,
 * front-channel and back-channel logout URIs; marked serializable.
 */
using System.Collections.Generic;

namespace DataMigrator.Cli.SeedingData
{
    [System.Serializable]
    public class ClientUrisConfig
    {
        public string ClientId { get; set; }
        public string ClientName { get; set; }
        public IList<string> RedirectUris { get; set; }
        public IList<string> PostLogoutRedirectUris { get; set; }
        public string FrontChannelLogoutUri { get; set; }
        public string BackChannelLogoutUri { get; set; }
    }
}
