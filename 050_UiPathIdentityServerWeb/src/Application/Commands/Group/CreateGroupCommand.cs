using System;

namespace UiPath.IdentityServer.Web.Application.Commands.Group
{
    /// <summary>
    /// Creates a group in a partition with its first directory members.
    /// </summary>
    public class CreateGroupCommand
    {
        public Guid PartitionGlobalId { get; set; }

        public string Name { get; set; }

        public Guid[] DirectoryUserMemberIDs { get; set; }
    }
}
