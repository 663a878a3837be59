/*
 * Returns the DbContext of the current unit of work when one is active, and otherwise the injected
 * context. This way callers inside a transaction use that unit of work's context.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.UnitOfWork;

namespace UiPath.TestManagementHub.WebApiCommon.Service.Impl;

public class DbContextProvider<TContext> : IDbContextProvider<TContext>
    where TContext : DbContext
{
    private readonly TContext _dbContext;
    private readonly IUnitOfWorkProvider _unitOfWorkProvider;

    public DbContextProvider(TContext dbContext, IUnitOfWorkProvider unitOfWorkProvider)
    {
        _dbContext = dbContext;
        _unitOfWorkProvider = unitOfWorkProvider;
    }

    public TContext GetDbContext()
    {
        return _unitOfWorkProvider.Current?.GetDbContext<TContext>() ?? _dbContext;
    }
}
