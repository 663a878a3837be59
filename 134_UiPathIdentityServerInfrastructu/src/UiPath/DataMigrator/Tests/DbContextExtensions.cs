/*
 * Adds a CreateTables extension to any DbContext that asks its relational database creator to
 * create the model's tables.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;

namespace UiPath.DataMigrator.Tests
{
    public static class DbContextExtensions
    {
        public static void CreateTables(this DbContext dbContext)
        {
            (dbContext.Database.GetService<IDatabaseCreator>() as RelationalDatabaseCreator).CreateTables();
        }
    }
}
