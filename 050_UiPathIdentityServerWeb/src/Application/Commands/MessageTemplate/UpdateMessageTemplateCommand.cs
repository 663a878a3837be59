using System.Runtime.Serialization;

namespace UiPath.IdentityServer.Web.Application.Commands.MessageTemplate
{
    /// <summary>
    /// Id is not read from the request body; it is set separately.
    /// </summary>
    public class UpdateMessageTemplateCommand
    {
        /// <summary>
        /// Identifier
        /// </summary>
        [IgnoreDataMember]
        public long Id { get; set; }

        /// <summary>
        /// Message template value 
        /// </summary>
        public string Value { get; set; }
    }
}
