/*
 * Gives every active host user in Orchestrator the Admin role of the IdentityServer host
 * partition. MigrateAsync finds that role and throws when it is missing. It asks
 * GetHostUserIdsWithoutAdminRoles for the user ids that still lack the role, then inserts one
 * user-role row per id in a single save. Source user keys are used directly as destination user
 * ids, and users who already hold the role are filtered out, so running it again adds only the
 * missing links.
 */
using EFCore.BulkExtensions;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Serilog;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace DataMigrator.Cli.Migrators;

/// <summary>
/// Copies user roles from Orchestrator to IdentityServer -> all host users get the host Admin role
/// </summary>
public class HostUserRolesMigrator : IMigrator
{
    private static readonly string MigratorName = "HostUserRolesMigrator";
    private readonly Func<Orchestrator.Models.OrchestratorDbContext> SourceDbContextFactory;
    private readonly Func<ApplicationDbContext> DestinationDbContextFactory;
    private readonly ILogger Logger;
    public HostUserRolesMigrator(Func<Orchestrator.Models.OrchestratorDbContext> sourceDbContextFactory,
        Func<ApplicationDbContext> destinationDbContextFactory, ILogger logger)
    {
        SourceDbContextFactory = sourceDbContextFactory;
        DestinationDbContextFactory = destinationDbContextFactory;
        Logger = logger;
    }

    public async Task MigrateAsync()
    {
        Logger.Information("Starting migration for {migratorName}", MigratorName);
        var startTime = DateTime.Now;
        using var sourceContext = SourceDbContextFactory.Invoke();
        using var destinationContext = DestinationDbContextFactory.Invoke();
        var hostPartition = await Seeders.SeederHelper.GetHostPartitionAsync(destinationContext);
        // The role is matched by the exact name "Admin" and by the host partition id, so an Admin
        // role in any other partition is ignored.
        var hostAdminRole = await destinationContext.Roles.Where(s => s.Name == "Admin").Where(s=>s.PartitionId==hostPartition.Id)
            .FirstOrDefaultAsync();
        if (hostAdminRole == null)
        {
            throw new InvalidOperationException("Could not find HostAdmin role in IdentityServer.");
        }

        var userIdsWithoutRoles = (await GetHostUserIdsWithoutAdminRoles(sourceContext, destinationContext, hostAdminRole.Id));

        // Each row links the host Admin role to a source user key. No check is made here that a
        // destination user with that id exists.
        var userRoles = userIdsWithoutRoles.Select(userId => new IdentityUserRole<Guid>()
        {
            RoleId = hostAdminRole.Id,
            UserId = userId
        }).ToList();
        await destinationContext.UserRoles.AddRangeAsync(userRoles);
        await destinationContext.SaveChangesAsync();
        Logger.Information("Finished migration for {migratorName}. The migration took {duration}", MigratorName, DateTime.Now - startTime);
    }

    private async Task<IEnumerable<Guid>> GetHostUserIdsWithoutAdminRoles(Orchestrator.Models.OrchestratorDbContext sourceContext, ApplicationDbContext destinationContext, Guid adminRoleId)
    {
        // Host users are the source users that are not deleted and have no tenant. Their Key
        // values are the ids assigned at the destination.
        var identityHostUsersIds = await sourceContext.Users.Where(s => s.IsDeleted == false).Where(s => s.TenantId == null)
            .Select(s => s.Key).ToListAsync();
        Logger.Information("Got {countHostUsers} from Orchestrator", identityHostUsersIds.Count);
        // Only users from the host list that already hold this exact role are read back.
        var userMigratedAlready = await destinationContext.UserRoles
            .Where(s => s.RoleId == adminRoleId)
            .Where(s => identityHostUsersIds.Contains(s.UserId))
            .Select(s => s.UserId).ToListAsync();
        Logger.Information("A number of {countHostUsers} already in admin role", userMigratedAlready.Count);
        var userIdsNotMigratedYet =
            identityHostUsersIds.Except(userMigratedAlready).ToList();
        Logger.Information("Adding {countHostUsers} users to admin role", userIdsNotMigratedYet.Count);
        return userIdsNotMigratedYet;
    }

}
