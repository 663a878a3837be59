using System.Threading;
using System.Threading.Tasks;
using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Extension methods for MessageTemplate.
    /// </summary>
    public static class MessageTemplateExtensions
    {
        /// <summary>
        /// The template with this name; the response is disposed once its body is read.
        /// </summary>
        public static async Task<MessageTemplateDto> GetTemplateAsync(this IMessageTemplate operations, string name, CancellationToken cancellationToken = default)
        {
            using (var result = await operations.GetTemplateWithHttpMessagesAsync(name, null, cancellationToken).ConfigureAwait(false))
            {
                return result.Body;
            }
        }
    }
}
