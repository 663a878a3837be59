using System.Security.Claims;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using Microsoft.AspNetCore.Identity;

namespace UiPath.IdentityServer.Web.Services.UserMapping
{
    public class UserMapper
    {
        /// <summary>
        /// A missing partition does not count as invalid; only one whose status is not
        /// Active does.
        /// </summary>
        protected bool IsPartitionInvalid(Partition partition) => 
            partition != null && partition.Status != PartitionStatus.Active;
    }
}
