/*
 * Result of creating users: the Identity outcome together with the user data returned with it.
 */
using Microsoft.AspNetCore.Identity;
using System.Collections.Generic;
using UiPath.IdentityServer.Web.Application.Dto;

namespace UiPath.IdentityServer.Web.Application.CommandResults.User
{
    public class CreateUsersCommandResult
    {
        public IdentityResult Result { get; set; }
        public IEnumerable<UserDto> Users { get; set; }
    }
}
