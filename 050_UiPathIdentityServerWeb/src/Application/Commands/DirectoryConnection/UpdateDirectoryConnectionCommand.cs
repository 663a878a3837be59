using System;

namespace UiPath.IdentityServer.Web.Application.Commands.DirectoryConnection
{
    /// <summary>
    /// Only the partition and configuration can change; the type stays fixed.
    /// </summary>
    public class UpdateDirectoryConnectionCommand
    {
        /// <summary>
        /// The partition id to associate with the directory connection
        /// </summary>
        public Guid PartitionGlobalId { get; set; }

        /// <summary>
        /// The configuration used by the directory connection
        /// </summary>
        /// <example>{"IssuerUrl":"https://login.microsoftonline.com/{tenant}/","ClientId":"dummy-id","ClientSecret":"dummy-secret"}</example>
        public string Configuration { get; set; }
    }
}
