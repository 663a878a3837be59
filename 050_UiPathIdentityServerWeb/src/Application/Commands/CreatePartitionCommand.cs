/*
 * Carries the global id and the partition type for creating a partition, and marks both Required.
 */
using System.ComponentModel.DataAnnotations;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Web.Application.Commands
{
    public class CreatePartitionCommand
    {
        [Required]
        public System.Guid GlobalId { get; set; }

        [Required]
        public PartitionType Type { get; set; }
    }
}
