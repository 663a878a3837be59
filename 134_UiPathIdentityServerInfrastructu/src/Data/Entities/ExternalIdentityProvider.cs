/*
 * Serializable entity describing one external sign-in provider for a partition: display data,
 * scheme, client credentials, authority, logout URL, flags and a free-form Settings string.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.IdentityServer.Infrastructure.Data.Entities
{
[Serializable]
    public class ExternalIdentityProvider
    {
        public int Id { get; set; }
        public int PartitionId { get; set; }
        public string DisplayName { get; set; }
        public string DisplayIcon { get; set; }
        public string AuthenticationScheme { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Authority { get; set; }
        public string LogoutUrl { get; set; }
        public bool IsActive { get; set; }
        public string Settings { get; set; }
        public bool IsExclusive { get; set; }
        /// <summary>
        /// IgnoreDataMember drops the partition navigation from serialized output, and PartitionId
        /// still carries the link.
        /// </summary>
        [IgnoreDataMember]
        public Partition Partition { get; set; }
    }
}
