using System;

namespace UiPath.IdentityServer.Web.Application.Dto
{
    /// <summary>
    /// A setting entity
    /// </summary>
    public class SettingDto
    {
        /// <summary>
        /// The identifier
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// The key
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// The value
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// The partition id
        /// </summary>
        public Guid PartitionGlobalId { get; set; }

        /// <summary>
        /// The user id
        /// </summary>
        public Guid? UserId { get; set; }
    }
}
