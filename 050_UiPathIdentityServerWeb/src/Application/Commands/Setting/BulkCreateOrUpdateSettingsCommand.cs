using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace UiPath.IdentityServer.Web.Application.Commands.Setting
{
    /// <summary>
    /// The requested commands for bulk creating or updating settings
    /// </summary>
    public class BulkCreateOrUpdateSettingsCommand
    {
        /// <summary>
        /// The list of settings to create or update
        /// </summary>
        [Required]
        public IEnumerable<CreateOrUpdateSettingCommand> Settings { get; set; }

        /// <summary>
        /// The id of the partition whose settings are to be created or updated (if specified then UserId must not be specified)
        /// </summary>
        public Guid? PartitionGlobalId { get; set; }

        /// <summary>
        /// The id of the user whose settings are to be created or updated (if specified then PartitionGlobalId must not be specified)
        /// </summary>
        public Guid? UserId { get; set; }
    }
}
