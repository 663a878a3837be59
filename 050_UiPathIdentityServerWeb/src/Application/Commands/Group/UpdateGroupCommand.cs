/*
 * Renames a group in a partition and lists the directory user ids to add to it or remove from it.
 */
using System;

namespace UiPath.IdentityServer.Web.Application.Commands.Group
{
    public class UpdateGroupCommand
    {
        public Guid PartitionGlobalId { get; set; }

        public string Name { get; set; }

        public Guid[] DirectoryUserIDsToAdd { get; set; }

        public Guid[] DirectoryUserIDsToRemove { get; set; }
    }
}
