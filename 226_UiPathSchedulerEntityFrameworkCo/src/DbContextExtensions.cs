#nullable enable

using System.Data.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace UiPath.Scheduler.EntityFrameworkCore;

/// <summary>
/// DbContext extension methods
/// </summary>
public static class DbContextExtensions
{
    /// <summary>
    /// <inheritdoc cref="RelationalDatabaseFacadeExtensions.GetDbConnection(DatabaseFacade)"/>
    /// </summary>
    public static DbConnection GetDbConnection(this DbContext dbContext)
        => dbContext.Database.GetDbConnection();

    /// <summary>
    /// Returns the current transaction associated with this DbContext
    /// </summary>
    /// <param name="dbContext">The dbcontext instance</param>
    /// <returns>A instance of type <see cref="DbTransaction"/> or <c>null</c></returns>
    public static DbTransaction? GetDbTransaction(this DbContext dbContext)
        => dbContext.Database.CurrentTransaction?.GetDbTransaction();
}
