using System.ComponentModel.DataAnnotations;

namespace UiPath.IdentityServer.Web.Application.Commands.Setting
{
    /// <summary>
    /// The requested command for creating or updating a setting
    /// </summary>    
    public class CreateOrUpdateSettingCommand
    {
        /// <summary>
        /// The key of the setting
        /// </summary>
        [Required]
        public string Key { get; set; }

        /// <summary>
        /// The value of the setting
        /// </summary>
        public string Value { get; set; }
    }
}
