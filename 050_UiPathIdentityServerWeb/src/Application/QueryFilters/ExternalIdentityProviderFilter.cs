/*
 * Query filter that limits external identity providers to one partition.
 */
using System;

namespace UiPath.IdentityServer.Web.Application.QueryFilters
{  
    public class ExternalIdentityProviderFilter 
    {
        public Guid PartitionGlobalId { get; set; }
    }
}
