/*
 * Seeds the editions table so that a lookup by the name "Standard" finds a row. It queries the
 * context and inserts and saves a new edition only when none exists, so repeated runs add nothing.
 */
using Abp.Localization;
using System.Linq;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.SeedData
{
    public class DefaultEditionsCreator
    {
        private readonly UiPathDbContext _context;

        public DefaultEditionsCreator(UiPathDbContext context)
        {
            _context = context;
        }

        public void Create()
        {
            CreateEditions();
        }

        private void CreateEditions()
        {
            var nameStr = "Standard";
            var standardEdition = _context.Editions.FirstOrDefault(e => e.Name == nameStr);
            // Saving happens only on this branch, and an existing edition is left unchanged,
            // including its display name.
            if (standardEdition == null)
            {
                standardEdition = new Abp.Application.Editions.Edition { Name = nameStr, DisplayName = nameStr };
                _context.Editions.Add(standardEdition);
                _context.SaveChanges();
            }
        }
    }
}
