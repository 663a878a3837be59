/*
 * Identity role keyed by Guid, extended with an integer partition id.
 */
using Microsoft.AspNetCore.Identity;
using System;

namespace UiPath.IdentityServer.Infrastructure.Data.Entities
{
public class ApplicationRole :IdentityRole<Guid>
    {
        public int PartitionId { get; set; }
    }
}
