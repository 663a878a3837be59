using System;

namespace UiPath.IdentityServer.Web.Application.Commands.Group
{
    /// <summary>
    /// Creates a group in a partition with its first directory members; the caller chooses the
    /// group's id, as the API client (part 049) sends it.
    /// </summary>
    public class CreateGroupCommand
    {
        public Guid PartitionGlobalId { get; set; }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public Guid[] DirectoryUserMemberIDs { get; set; }
    }
}
