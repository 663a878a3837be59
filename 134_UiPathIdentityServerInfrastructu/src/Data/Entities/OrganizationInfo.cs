/*
 * Serializable bag of organization name, URL, friendly name and a global Guid identifier.
 */
using System;

namespace UiPath.IdentityServer.Infrastructure.Data.Entities
{
    [Serializable]
    public class OrganizationInfo
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public Guid GlobalId { get; set; }
        public string FriendlyName { get; set; }
    }
}
