/*
 * Holds a DbContext's tracked entries split by state into four lists, filled by
 * AuditorDbContextParser.GetAuditorDbEntityEntries and read by its audit methods.
 */
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Collections.Generic;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Helpers
{
    public class DbEntityEntryCollection
    {
        public List<DbEntityEntry> Unchanged { get; } = new List<DbEntityEntry>();
        public List<DbEntityEntry> Modified { get; } = new List<DbEntityEntry>();
        public List<DbEntityEntry> Deleted { get; } = new List<DbEntityEntry>();
        public List<DbEntityEntry> Added { get; } = new List<DbEntityEntry>();

        /// <summary>
        /// True when at least one list has an entry; the lists start empty and cannot be replaced,
        /// so a new collection returns false.
        /// </summary>
        public bool Any()
        {
            return (Modified?.Any() ?? false) ||
                   (Deleted?.Any() ?? false) ||
                   (Added?.Any() ?? false) ||
                   (Unchanged?.Any() ?? false);
        }

    }
}
