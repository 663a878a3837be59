/*
 * Contract for clearing watermark data for one partition on the target connection, using the given
 * context.
 */
using System;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace UiPath.Platform.Partition.Move.Sql.Interface;

public interface IWatermarkCleaner
{
    Task CleanAsync(
        string connectionStringTarget,
        Guid partitionId,
        DbContext dbContext,
        System.Threading.CancellationToken cancellationToken);
}
