using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Threading;

namespace UiPath.IdentityServer.Directory.LdapAD
{
    /// <summary>
    /// The configuration for how to connect to a domain
    /// </summary>
    public class LdapDomainConfig
    {
        /// <summary>
        /// Domain name
        /// </summary>
        public string DomainName { get; set; }

        /// <summary>
        /// An array of LDAP urls to try and connect to.
        /// </summary>
        public List<List<string>> LdapUrls { get; set; }

        /// <summary>
        /// An in-proc mutex to protect configuration changes on the same node
        /// </summary>
        [JsonIgnore]
        public SemaphoreSlim Mutex { get; set; }

        /// <summary>
        /// The base DN for searches
        /// (CN=UserName, CN=Users, DC=FabrikamAD, DC=com)
        /// </summary>
        public string DefaultNameContext { get; set; }

        /// <summary>
        /// <see cref="ILdapClient"/> connection pool
        /// </summary>
        [JsonIgnore]
        public ConcurrentBag<(ILdapClient LdapClient, DateTime CreatedTime)> ConnectionPool { get; }

        /// <summary>
        /// False means LDAP on 389, true means LDAPS on 636
        /// </summary>
        public bool IsSsl { get; set; }

        /// <summary>
        /// Returns port number for connection
        /// </summary>
        internal int EffectiveLdapConnectionPort => IsSsl ? 636 : 389;

        /// <summary>
        /// The pool and URL list always start out non-null. The pool has no setter, so it can only
        /// be filled, never replaced.
        /// </summary>
        public LdapDomainConfig()
        {
            ConnectionPool = new ConcurrentBag<(ILdapClient LdapClient, DateTime CreatedTime)>();
            LdapUrls = new List<List<string>>();
        }

        /// <summary>
        /// Creates a config that connects to exactly one URL, placed in a single tier.
        /// </summary>
        public LdapDomainConfig(string domain, string ldapUrl)
            : this()
        {
            DomainName = domain;
            LdapUrls.Add(new List<string>() { ldapUrl });
        }
    }
}
