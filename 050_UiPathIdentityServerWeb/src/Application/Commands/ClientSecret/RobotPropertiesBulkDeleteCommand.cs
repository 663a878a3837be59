/*
 * Bulk delete input: one client id with a list of robot secret and user key pairs.
 */
using System.Collections.Generic;

namespace UiPath.IdentityServer.Web.Application.Commands.ClientSecret
{
    public class RobotPropertiesBulkDeleteCommand
    {
        public string ClientId { get; set; }
        public IEnumerable<RobotPropertiesDeleteCommand> RobotUserProperties { get; set; }
    }
}
