using System.ComponentModel.DataAnnotations;

namespace UiPath.IdentityServer.Web.Application.Commands.MessageTemplate
{
    /// <summary>
    /// Name and value of a new message template.
    /// </summary>
    public class CreateMessageTemplateCommand
    {
        /// <summary>
        /// Message template name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Message template value
        /// </summary>
        public string Value { get; set; }
    }
}
