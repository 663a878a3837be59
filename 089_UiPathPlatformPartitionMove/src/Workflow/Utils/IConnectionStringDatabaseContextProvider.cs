/*
 * Contract for building an EF Core DbContext from a connection string.
 */
using Microsoft.EntityFrameworkCore;

namespace UiPath.Platform.Partition.Move.Workflow.Utils;

public interface IConnectionStringDatabaseContextProvider
{
    DbContext GetDbContext(string connectionString);
}
