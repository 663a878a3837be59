/*
 * Names the user and the partition global id used to link them.
 */
using System;

namespace UiPath.IdentityServer.Web.Application.Commands
{
    public class CreateUserPartitionCommand
    {
        public Guid PartitionGlobalId { get; set; }
        public Guid UserId { get; set; }
    }
}
