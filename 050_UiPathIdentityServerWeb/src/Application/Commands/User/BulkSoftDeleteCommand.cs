/*
 * Names one partition and the ids of the users to soft-delete in it.
 */
using System;
using System.Collections.Generic;

namespace UiPath.IdentityServer.Web.Application.Commands.User
{
    public class BulkSoftDeleteCommand
    {
        public Guid PartitionGlobalId { get; set; }

        public IEnumerable<Guid> UserIds { get; set; }
    }

}
