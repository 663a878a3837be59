/*
 * Extension methods that let any IUnitOfWork hand out a DbContext or connection data. Each one
 * casts the unit to IAppUnitOfWork and forwards the call to the matching method there.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.TestManagementHub.Common.UnitOfWork;

public static class UnitOfWorkExtensions
{
    public static TDbContext GetDbContext<TDbContext>(
        this IUnitOfWork unitOfWork,
        CancellationToken ct = default)
        where TDbContext : DbContext
    {
        var appUow = unitOfWork.AsAppUnitOfWork();
        return appUow.GetDbContext<TDbContext>();
    }

    public static DbConnectionData GetDbConnectionData(
        this IUnitOfWork unitOfWork,
        CancellationToken ct = default)
    {
        var appUow = unitOfWork.AsAppUnitOfWork();
        // With a NoOpUnitOfWork this reaches its GetDbConnectionData, which throws
        // NotImplementedException. That affects SqlServerSemaphoreSlim, which depends on this
        // call.
        return appUow.GetDbConnectionData();
    }

    private static IAppUnitOfWork AsAppUnitOfWork(this IUnitOfWork unitOfWork)
    {
        if (unitOfWork == null) throw new ArgumentNullException(nameof(unitOfWork));
        var appUow = unitOfWork as IAppUnitOfWork;

        // The error names the unit's type and, through StackFrame(1), the calling extension
        // method, such as "does not support accessing GetDbContext".
        if (appUow == null)
            throw new ArgumentException(
                $"{unitOfWork.GetType().FullName} does not support accessing " + new System.Diagnostics.StackFrame(1)
                    .GetMethod()
                    .Name);

        return appUow;
    }
}
