/*
 * Creates several users in one request: each entry carries its own user fields, while the
 * partition global id and the group ids appear once for the whole request rather than per user.
 */
using System;
using System.Collections.Generic;
using UiPath.IdentityServer.Web.Application.Dto;

namespace UiPath.IdentityServer.Web.Application.Commands.User
{
    public class CreateUsersCommand
    {
        public IEnumerable<CreateUserCommandBase> Users { get; set; }

        /// <summary>
        /// The users' partition global Id
        /// </summary>
        /// <example>e65ee110-4cae-4e6f-96d9-213ca967fc93</example>
        public Guid PartitionGlobalId { get; set; }

        public Guid[] GroupIDs { get; set; }
    }
}
