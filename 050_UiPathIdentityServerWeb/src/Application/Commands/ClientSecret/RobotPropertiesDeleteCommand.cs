/*
 * One robot entry to delete, identified by its client secret and robot user key.
 */
using System;

namespace UiPath.IdentityServer.Web.Application.Commands.ClientSecret
{
    public class RobotPropertiesDeleteCommand
    {
        public string ClientSecret { get; set; }
        public Guid RobotUserKey { get; set; }
    }
}
