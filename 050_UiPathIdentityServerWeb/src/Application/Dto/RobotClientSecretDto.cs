using System;

namespace UiPath.IdentityServer.Web.Application.Dto
{
    /// <summary>
    /// A robot client secret entity
    /// </summary>
    public class RobotClientSecretDto
    {
        /// <summary>
        /// The robot's client id
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// The robot's user key
        /// </summary>
        public Guid RobotUserKey { get; set; }

        /// <summary>
        /// The robot's partition id
        /// </summary>
        public Guid PartitionGlobalId { get; set; }
    }
}
