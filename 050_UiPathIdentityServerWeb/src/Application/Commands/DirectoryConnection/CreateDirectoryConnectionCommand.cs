using System;

namespace UiPath.IdentityServer.Web.Application.Commands.DirectoryConnection
{
    /// <summary>
    /// The configuration is a JSON string stored as given.
    /// </summary>
    public class CreateDirectoryConnectionCommand
    {
        /// <summary>
        /// The partition id to associate with the directory connection
        /// </summary>
        public Guid PartitionGlobalId { get; set; }

        /// <summary>
        /// The type of the directory connection
        /// </summary>
        /// <example>AzureAd</example>
        public string Type { get; set; }

        /// <summary>
        /// The configuration used by the directory connection
        /// </summary>
        /// <example>{"IssuerUrl":"https://login.microsoftonline.com/{tenant}/","ClientId":"dummy-id","ClientSecret":"dummy-secret"}</example>
        public string Configuration { get; set; }
    }
}
