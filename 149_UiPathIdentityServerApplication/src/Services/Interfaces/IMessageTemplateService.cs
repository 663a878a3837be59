/*
 * Declares create, update, get and delete operations for MessageTemplate entities.
 */
using System.Threading.Tasks;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface IMessageTemplateService
    {
        Task<MessageTemplate> CreateAsync(MessageTemplate template);

        Task<MessageTemplate> UpdateAsync(MessageTemplate template);

        /// <summary>
        /// Templates can be fetched either by name or by numeric id, while delete takes only the
        /// id.
        /// </summary>
        Task<MessageTemplate> GetAsync(string name);

        Task<MessageTemplate> GetAsync(long templateId);

        Task<bool> DeleteAsync(long templateId);
    }
}
