/*
 * Seeds the message template table with a login layout template that has no tenant. The template
 * is inserted and saved only when no row with the same name and tenant already exists.
 */
using System.Linq;
using UiPath.Orchestrator.Core.Model.Templates;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.SeedData
{
    public class DefaultMessageTemplatesCreator
    {
        private readonly UiPathDbContext _context;

        public DefaultMessageTemplatesCreator(UiPathDbContext context)
        {
            _context = context;
        }

        public void Create()
        {
            AddMessageTemplateIfNotExists("Templates.LoginLayout", string.Empty);
        }

        private void AddMessageTemplateIfNotExists(string name, string value, int? tenantId = null)
        {
            // Skipping on a matching name and tenant means the seeder can run repeatedly without
            // adding duplicate templates.
            if (_context.MessageTemplates.Any(s => s.Name == name && s.TenantId == tenantId))
                return;

            _context.MessageTemplates.Add(new UiMessageTemplate()
            {
                Name = name,
                Value = value,
                TenantId = tenantId
            });

            // Saving after each insert commits it immediately, so a later existence check in the
            // same context finds the row.
            _context.SaveChanges();
        }
    }
}
