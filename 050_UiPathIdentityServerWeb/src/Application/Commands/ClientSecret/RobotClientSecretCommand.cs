/*
 * Input that pairs a client id and secret with a robot user key and a partition id.
 */
using System;

namespace UiPath.IdentityServer.Web.Application.Commands.ClientSecret
{
    public class RobotClientSecretCommand
    {
        public string ClientId { get; set; }
        public string Secret { get; set; }
        public Guid RobotUserKey { get; set; }
        public Guid PartitionGlobalId { get; set; }
    }
}
