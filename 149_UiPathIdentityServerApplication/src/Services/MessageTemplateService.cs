/*
 * Stores and edits named message templates through the EF Core context. Names are validated and
 * must be unique on create, and template bodies pass through HtmlSanitizer before every write.
 * Lookups go by name or by numeric id, and each database call uses the ambient token from
 * CancellationTokenProvider.Current.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IdentityServer4.Extensions;
using Microsoft.EntityFrameworkCore;
using UiPath.IdentityServer.Application.Helpers;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services
{
    public class MessageTemplateService : IMessageTemplateService
    {
        private readonly ApplicationDbContext _dbContext;

        /// <summary>
        /// Longest allowed name, so a 257-character name fails ValidateTemplate.
        /// </summary>
        private const int TemplateNameLimit = 256;

        public MessageTemplateService(ApplicationDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<MessageTemplate> CreateAsync(MessageTemplate template)
        {
            ValidateTemplate(template);

            // Uniqueness is enforced by this lookup rather than in the insert. A match throws, and
            // the message reports the value already stored.
            var dbTemplate = await GetAsync(template.Name);
            if (dbTemplate != null)
            {
                throw new ArgumentException($@"Message template: {template.Name} already exists with value: {dbTemplate.Value}.");
            }

            template.Value = HtmlSanitizer.Sanitize(template.Value);
            await _dbContext.MessageTemplates.AddAsync(template, CancellationTokenProvider.Current);
            await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);

            return template;
        }

        public async Task<MessageTemplate> UpdateAsync(MessageTemplate template)
        {
            if (template == null)
            {
                throw new ArgumentNullException(nameof(template));
            }

            // Only the stored Value changes; the Name and other fields on the argument are
            // ignored. An unknown Id returns null rather than throwing.
            var dbTemplate = await GetAsync(template.Id);
            if (dbTemplate == null)
            {
                return null;
            }

            dbTemplate.Value = HtmlSanitizer.Sanitize(template.Value);
            await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);

            return dbTemplate;
        }

        public async Task<MessageTemplate> GetAsync(string name)
        {
            return await _dbContext.MessageTemplates.FirstOrDefaultAsync(t => t.Name == name, CancellationTokenProvider.Current);
        }

        public async Task<MessageTemplate> GetAsync(long templateId)
        {
            // FindAsync returns an entity the context already tracks without querying, and
            // otherwise loads the row by primary key.
            return await _dbContext.MessageTemplates.FindAsync(new object[] { templateId }, CancellationTokenProvider.Current);
        }

        public async Task<bool> DeleteAsync(long templateId)
        {
            var template = await GetAsync(templateId);
            if (template == null)
            {
                return false;
            }

            _dbContext.MessageTemplates.Remove(template);

            // Returns true only if SaveChanges reports at least one affected row. An unknown id
            // returns false earlier without touching the database.
            return await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current) > 0;
        }

        private static void ValidateTemplate(MessageTemplate template)
        {
            if (template == null)
            {
                throw new ArgumentNullException(nameof(template));
            }

            // IsNullOrEmpty is the IdentityServer4 string extension, so it can be called on a null
            // Name, and both null and empty names throw.
            if (template.Name.IsNullOrEmpty())
            {
                throw new ArgumentException("Message template name cannot be null or empty.");
            }

            if (template.Name.Length > TemplateNameLimit)
            {
                throw new ArgumentException($"Message template name cannot be more than {TemplateNameLimit} characters.");
            }
        }
    }
}
