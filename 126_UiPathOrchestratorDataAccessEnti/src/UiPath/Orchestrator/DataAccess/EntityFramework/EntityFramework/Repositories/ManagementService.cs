using System.Collections.Generic;
using System.Linq;
using Abp.Dependency;
using Abp.EntityFramework;
using UiPath.Orchestrator.Application.Dto.AdministrativeService;
using UiPath.Orchestrator.Application.Interfaces;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Repositories
{
    /// <summary>
    /// The database's tables as SQL Server's catalog gives them, over the context of the current
    /// unit of work: every user table, its columns in their order and the foreign keys that leave it.
    /// </summary>
    public class ManagementService : IManagementService, ITransientDependency
    {
        private const string ColumnsSql = @"SELECT s.name AS [Schema], t.name AS [Table], c.name AS [Name]
            FROM sys.tables t
            JOIN sys.schemas s ON s.schema_id = t.schema_id
            JOIN sys.columns c ON c.object_id = t.object_id
            ORDER BY s.name, t.name, c.column_id";

        /// <summary>
        /// The referenced table written as [schema].[name], as the tables' own names are written.
        /// </summary>
        private const string ForeignKeysSql = @"SELECT s.name AS [Schema], t.name AS [Table], fc.name AS [FkColumn], '[' + rs.name + '].[' + rt.name + ']' AS [PkTable], rc.name AS [PkColumn]
            FROM sys.foreign_key_columns k
            JOIN sys.tables t ON t.object_id = k.parent_object_id
            JOIN sys.schemas s ON s.schema_id = t.schema_id
            JOIN sys.columns fc ON fc.object_id = k.parent_object_id AND fc.column_id = k.parent_column_id
            JOIN sys.tables rt ON rt.object_id = k.referenced_object_id
            JOIN sys.schemas rs ON rs.schema_id = rt.schema_id
            JOIN sys.columns rc ON rc.object_id = k.referenced_object_id AND rc.column_id = k.referenced_column_id";

        private readonly IDbContextProvider<UiPathDbContext> _dbContextProvider;

        public ManagementService(IDbContextProvider<UiPathDbContext> dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        public IEnumerable<TableDto> GetTables()
        {
            var database = _dbContextProvider.GetDbContext().Database;
            var tables = database.SqlQuery<ColumnRow>(ColumnsSql).ToList()
                .GroupBy(c => (c.Schema, c.Table))
                .ToDictionary(g => g.Key, g => new TableDto
                {
                    Schema = g.Key.Schema,
                    Name = g.Key.Table,
                    Columns = g.Select(c => new ColumnDto { Name = c.Name }).ToList(),
                });
            foreach (var key in database.SqlQuery<ForeignKeyRow>(ForeignKeysSql).ToList())
            {
                tables[(key.Schema, key.Table)].Associations.Add(new AssociationDto { FkColumn = key.FkColumn, PkTable = key.PkTable, PkColumn = key.PkColumn });
            }

            return tables.Values.ToList();
        }

        private class ColumnRow
        {
            public string Schema { get; set; }
            public string Table { get; set; }
            public string Name { get; set; }
        }

        private class ForeignKeyRow
        {
            public string Schema { get; set; }
            public string Table { get; set; }
            public string FkColumn { get; set; }
            public string PkTable { get; set; }
            public string PkColumn { get; set; }
        }
    }
}
