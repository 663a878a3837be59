using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.IdentityServer.Client.Models;
using static System.Uri;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// MessageTemplate operations.
    /// </summary>
    public partial class MessageTemplate : IServiceOperations<IdentityServerApi>, IMessageTemplate
    {
        public MessageTemplate(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }

        public Task<HttpOperationResponse<MessageTemplateDto>> GetTemplateWithHttpMessagesAsync(string name, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<MessageTemplateDto>(HttpMethod.Get, $"api/MessageTemplate?name={EscapeDataString(name)}", null, customHeaders, cancellationToken);

        public async Task<HttpOperationResponse> UpdateTemplateWithHttpMessagesAsync(long templateId, UpdateMessageTemplateCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => await Client.InvokeAsync<object>(HttpMethod.Put, $"api/MessageTemplate/{templateId}", body, customHeaders, cancellationToken).ConfigureAwait(false);
    }
}
