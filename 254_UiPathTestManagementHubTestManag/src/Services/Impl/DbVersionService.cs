/*
 * Reads the highest version number recorded in the database's version table, so callers can tell
 * which schema version is applied.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public class DbVersionService : IDbVersionService
{
    private readonly IDbContextProvider<TestManagementDbContext> _dbContextProvider;

    public DbVersionService(IDbContextProvider<TestManagementDbContext> dbContextProvider)
    {
        _dbContextProvider = dbContextProvider ?? throw new ArgumentNullException(nameof(dbContextProvider));
    }


    /// <summary>
    /// Sorting descending and taking the first row gives the maximum; with no rows,
    /// FirstOrDefaultAsync returns default(long), which is 0.
    /// </summary>
    public Task<long> GetCurrentDbVersionAsync() => _dbContextProvider.GetDbContext().VersionInfos.Select(vi=>vi.Version).OrderByDescending(v=>v).FirstOrDefaultAsync();
}
