using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// MessageTemplate operations.
    /// </summary>
    public partial interface IMessageTemplate
    {
        Task<HttpOperationResponse<MessageTemplateDto>> GetTemplateWithHttpMessagesAsync(string name, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> UpdateTemplateWithHttpMessagesAsync(long templateId, UpdateMessageTemplateCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);
    }
}
