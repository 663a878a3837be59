/*
 * Lists the ids of the groups to delete in one request.
 */
using System;

namespace UiPath.IdentityServer.Web.Application.Commands.Group
{
    public class BulkGroupDeleteCommand
    {
        public Guid[] GroupIDs { get; set; }
    }
}
