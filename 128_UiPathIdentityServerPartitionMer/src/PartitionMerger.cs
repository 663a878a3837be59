/*
 * Merges one organization's data into another in a single SQL transaction, and checks beforehand
 * whether their users would conflict. RunMergeForOrganizationsAsync looks up both partitions by
 * their global ids, opens its own SqlConnection and transaction, and hands them to DbMerger. On
 * success it returns the user-id and username maps that DbMerger was given.
 * CheckIfUsersHaveConflict compares the users of source and target partitions, which are paired by
 * position. It sorts any matches into blocking findings or findings the customer may accept, and
 * logs them through the Serilog logger passed in.
 */
using System.Data;
using System.Diagnostics;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Serilog;
using static UiPath.IdentityServer.Common.Constants;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.PartitionMerge.Entities;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.IdentityServer.PartitionMerge;

public class PartitionMerger : IPartitionMerger
{
    private readonly PartitionDbContextHelper _partitionDbContextHelper;
    private readonly IUiPathLogger<PartitionMerger> _logger;
    /// <summary>
    /// Maps source user ids to target user ids. The same dictionary object is passed to DbMerger
    /// and then returned in MergeResultDto, so whatever DbMerger records shows up in the result.
    /// </summary>
    private readonly IDictionary<Guid, Guid> _sourceUserIdToTargetUserIdDict;
    /// <summary>
    /// Keyed by string, with UsernameUpdateDto values. Like the id map, this instance goes both to
    /// DbMerger and into the returned result.
    /// </summary>
    private readonly IDictionary<string, UsernameUpdateDto> _usernameUpdateDict;

    /// <summary>
    /// Each PartitionMerger starts with its own empty maps. Results therefore belong to the
    /// instance, not to a single call.
    /// </summary>
    public PartitionMerger(PartitionDbContextHelper partitionMoveHelper, IUiPathLogger<PartitionMerger> logger)
    {
        _partitionDbContextHelper = partitionMoveHelper;

        _sourceUserIdToTargetUserIdDict = new Dictionary<Guid, Guid>();
        _usernameUpdateDict = new Dictionary<string, UsernameUpdateDto>();

        _logger = logger;
    }

    public async Task<MergeResultDto> RunMergeForOrganizationsAsync(Guid sourceOrganizationId,
        Guid targetOrganizationId, string connectionString, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation(
            $"Going to merge organization: {sourceOrganizationId} into organization {targetOrganizationId} in database {connectionString.Split(';').FirstOrDefault()}...");

        var watch = Stopwatch.StartNew();

        var applicationDbContext = _partitionDbContextHelper.BuildAndGetApplicationDbContext(connectionString);

        // These two contexts are built for their side effects on the helper and then discarded.
        // Only the application context is used directly below.
        _ = _partitionDbContextHelper.BuildAndGetIdentityServerConfigurationDbContext(connectionString);
        _ = _partitionDbContextHelper.BuildAndGetPersistedGrantDbContext(connectionString);

        // Both lookups use AsNoTracking because the partitions are only read. Each takes the first
        // row whose GlobalId matches the requested organization id.
        var sourcePartition = await applicationDbContext.Partitions.AsNoTracking()
            .Where(x => x.GlobalId.Equals(sourceOrganizationId))
            .FirstOrDefaultAsync(cancellationToken);
        var targetPartition = await applicationDbContext.Partitions.AsNoTracking()
            .Where(x => x.GlobalId.Equals(targetOrganizationId))
            .FirstOrDefaultAsync(cancellationToken);

        _logger.LogInformation("Source Partition ID is: {sourcePartition.Id}, target Partition ID is: {targetPartition.Id}", sourcePartition.Id.AsNotPii(),
            targetPartition.Id.AsNotPii());

        // This connection is separate from the EF contexts. The transaction begun on it is the one
        // DbMerger receives, so every table step shares one commit or rollback.
        await using var connection = new SqlConnection(connectionString);
        await connection.OpenAsync(cancellationToken);
        await using var transaction = connection.BeginTransaction();

        try
        {
            // Commit runs only after every table step has finished. Any exception rolls everything
            // back, which leaves both organizations as they were, and reaches the caller.
            await MigrateTablesAsync(connection, transaction, applicationDbContext, sourcePartition, targetPartition);
            // The cancellation token reaches only the commit and rollback here. MigrateTablesAsync
            // is not given it.
            await transaction.CommitAsync(cancellationToken);
        }
        catch (Exception)
        {
            await transaction.RollbackAsync(cancellationToken);
            throw;
        }

        watch.Stop();
        _logger.LogInformation("Merge succeeded! Spent {0} seconds.", watch.Elapsed.TotalSeconds.AsNotPii());

        return new MergeResultDto
        {
            SourceUserIdToTargetUserIdDict = _sourceUserIdToTargetUserIdDict,
            UsernameUpdateDict = _usernameUpdateDict,
            SourceOrganizationId = sourcePartition.GlobalId,
            TargetOrganizationId = targetPartition.GlobalId
        };
    }

    private async Task MigrateTablesAsync(SqlConnection connection, SqlTransaction transaction,
        ApplicationDbContext applicationDbContext, Partition sourcePartition, Partition targetPartition)
    {
        _logger.LogInformation("Start merging tables..");

        // A fresh GUID string is generated for every merge. Only AspNetUsers gets an explicit
        // column entry, MasterPartitionId, which matches the column the conflict check filters
        // users by.
        var dbMerger = new DbMerger(
            connection,
            transaction,
            applicationDbContext,
            sourcePartition.Id,
            targetPartition.Id,
            Guid.NewGuid().ToString(),
            PartitionMergeSqlHelper.TablesNeedToPrepare,
            new Dictionary<string, string>
            {
                ["[identity].[AspNetUsers]"] = "MasterPartitionId"
            },
            _sourceUserIdToTargetUserIdDict,
            _usernameUpdateDict,
            _logger
        );

        // DbMerger does the table work on the shared connection and transaction. It fills the two
        // instance dictionaries passed to it.
        await dbMerger.MergeAsync();

        _logger.LogInformation("Finished merge for tables.");
    }

    /// <summary>
    ///     1. Check users in two organizations if they have same email.
    ///     2. Check users in two organizations if they are same username, but one is without email.
    /// </summary>
    public (IDictionary<Guid, List<string>>, IDictionary<Guid, IDictionary<string, List<string>>>, IDictionary
            <Guid, List<string>>, IDictionary<Guid, List<string>>, CheckUserConflictResult IsUserConflict)
        CheckIfUsersHaveConflict(string connectionString, List<Guid> sourceOrganizationGuids,
            List<Guid> targetOrganizationGuids,
            ILogger logger)
    {
        var applicationDbContext = _partitionDbContextHelper.BuildAndGetApplicationDbContext(connectionString);

        IDictionary<Guid, List<string>> orgIdToUsersToDelete =
            new Dictionary<Guid, List<string>>();

        IDictionary<Guid, IDictionary<string, List<string>>> orgIdToUsersToDeleteOrAddEmail =
            new Dictionary<Guid, IDictionary<string, List<string>>>();

        IDictionary<Guid, List<string>> orgIdToEmailsInTargetOrgThatAlsoExistsInSoureOrg =
            new Dictionary<Guid, List<string>>();

        IDictionary<Guid, List<string>> orgIdToUsernamesInTargetOrgThatAlsoExistsInSoureOrg =
            new Dictionary<Guid, List<string>>();

        // The two lists are paired by index: entry i of the source list merges into entry i of the
        // target list. The loop count comes from the source list, so the target list needs at
        // least as many entries.
        for (var i = 0; i < sourceOrganizationGuids.Count; i++)
        {
            var sameEmailList = new List<string>();
            var sameUsernameList = new List<string>();

            var sourceOrganizationGuid = sourceOrganizationGuids[i];
            var targetOrganizationGuid = targetOrganizationGuids[i];

            // The partitions are resolved by GlobalId. Their numeric Id values are what the user
            // queries below filter on through MasterPartitionId.
            var sourcePartition =
                applicationDbContext.Partitions.Where(p => p.GlobalId == sourceOrganizationGuid).FirstOrDefault();
            var targetPartition =
                applicationDbContext.Partitions.Where(p => p.GlobalId == targetOrganizationGuid).FirstOrDefault();

            // This pass takes each source user without an email and looks for target users with
            // the same username. Each source user costs two more queries, one for target users
            // with an email and one for target users without.
            foreach (var sourceUserWithoutEmail in applicationDbContext.Users.Where(u =>
                         u.MasterPartitionId == sourcePartition.Id && string.IsNullOrEmpty(u.Email)).ToList())
            {
                var sameEmailUsernameList = applicationDbContext.Users.Where(u =>
                        u.MasterPartitionId == targetPartition.Id && !string.IsNullOrEmpty(u.Email) &&
                        u.UserName == sourceUserWithoutEmail.UserName)
                    .Select(u => u.UserName).ToList();
                if (sameEmailUsernameList != null && sameEmailUsernameList.Count > 0)
                {
                    // The collected values are usernames. A target user with an email that shares
                    // a username with an email-less source user is a blocking finding. For
                    // example, source "bob" without email against target "bob" with email adds
                    // "bob" here.
                    sameEmailList.AddRange(sameEmailUsernameList);
                }

                var sameUserNameList = applicationDbContext.Users.Where(u =>
                        u.MasterPartitionId == targetPartition.Id && string.IsNullOrEmpty(u.Email) &&
                        u.UserName == sourceUserWithoutEmail.UserName)
                    .Select(u => u.UserName).ToList();
                if (sameUserNameList != null && sameUserNameList.Count > 0)
                {
                    // Matching usernames where neither user has an email end up in the
                    // accept-or-stop group, not the blocking group.
                    sameUsernameList.AddRange(sameUserNameList);
                }
            }

            if (sameEmailList.Count != 0)
            {
                // Results are keyed by target organization GUID. If the same target GUID appears
                // twice with findings, Dictionary.Add throws ArgumentException.
                orgIdToUsersToDelete.Add(targetOrganizationGuid, sameEmailList);
            }

            if (sameUsernameList.Count != 0)
            {
                orgIdToUsernamesInTargetOrgThatAlsoExistsInSoureOrg.Add(targetOrganizationGuid, sameUsernameList);
            }

            var targetUserEmailOfSourceUsersWithoutEmails = new List<string>();

            // Source users that have an email are matched to target users by exact email. Each
            // match appends the target's email value.
            foreach (var sourceUserWithEmail in
                     applicationDbContext.Users.Where(u =>
                         u.MasterPartitionId == sourcePartition.Id && !string.IsNullOrEmpty(u.Email)).ToList())
            {
                var sameEmailListInTargetOrg = applicationDbContext.Users.Where(u =>
                        u.MasterPartitionId == targetPartition.Id && !string.IsNullOrEmpty(u.Email) &&
                        u.Email == sourceUserWithEmail.Email)
                    .Select(u => u.Email).ToList();
                if (sameEmailListInTargetOrg != null && sameEmailListInTargetOrg.Count > 0)
                {
                    targetUserEmailOfSourceUsersWithoutEmails.AddRange(sameEmailListInTargetOrg);
                }
            }

            if (targetUserEmailOfSourceUsersWithoutEmails.Count != 0)
            {
                orgIdToEmailsInTargetOrgThatAlsoExistsInSoureOrg.Add(targetOrganizationGuid, targetUserEmailOfSourceUsersWithoutEmails);
            }

            // This is the reverse direction. Every target user without an email is checked for
            // source users with an email and the same username.
            var userInTargetOrgThatWitoutEmailAndHaveSameUsernameInSourceOrg = applicationDbContext.Users
                .Where(u =>
                    u.MasterPartitionId == targetPartition.Id && string.IsNullOrEmpty(u.Email)).ToList();

            var orgIdToUsernameEmailsToDeleteOrAddEmail = new Dictionary<string, List<string>>();
            foreach (var targetUserWithoutEmail in userInTargetOrgThatWitoutEmailAndHaveSameUsernameInSourceOrg)
            {
                var emailList = applicationDbContext.Users.Where(u =>
                        u.MasterPartitionId == sourcePartition.Id && !string.IsNullOrEmpty(u.Email) &&
                        u.UserName == targetUserWithoutEmail.UserName)
                    .Select(u => u.Email).ToList();

                if (emailList.Count != 0)
                {
                    // The key is the target username and the value is the list of source emails
                    // that could be given to that target user. A username repeated among
                    // email-less target users in one partition would make Add throw.
                    orgIdToUsernameEmailsToDeleteOrAddEmail.Add(targetUserWithoutEmail.UserName, emailList);
                }
            }

            if (orgIdToUsernameEmailsToDeleteOrAddEmail.Count != 0)
            {
                orgIdToUsersToDeleteOrAddEmail.Add(targetOrganizationGuid, orgIdToUsernameEmailsToDeleteOrAddEmail);
            }
        }

        // Blocking findings take precedence. If either blocking map has entries, the result is
        // BlockByConflict even when accept-or-stop findings also exist.
        if (orgIdToUsersToDelete.Count != 0 || orgIdToUsersToDeleteOrAddEmail.Count != 0)
        {
            PrintUserConflictBlockLog(orgIdToUsersToDelete, orgIdToUsersToDeleteOrAddEmail, logger);
            return (orgIdToUsersToDelete, orgIdToUsersToDeleteOrAddEmail, orgIdToEmailsInTargetOrgThatAlsoExistsInSoureOrg, orgIdToUsernamesInTargetOrgThatAlsoExistsInSoureOrg, CheckUserConflictResult.BlockByConflict);
        }

        // This is reached only with no blocking findings. Shared emails, or shared usernames
        // between email-less users, give LetCustomerStopOrContinue.
        if (orgIdToEmailsInTargetOrgThatAlsoExistsInSoureOrg.Count != 0 || orgIdToUsernamesInTargetOrgThatAlsoExistsInSoureOrg.Count != 0)
        {
            PrintUserConflictLetCustomerChooseToConitnueOrNotLog(orgIdToEmailsInTargetOrgThatAlsoExistsInSoureOrg, orgIdToUsernamesInTargetOrgThatAlsoExistsInSoureOrg, logger);
            return (orgIdToUsersToDelete, orgIdToUsersToDeleteOrAddEmail, orgIdToEmailsInTargetOrgThatAlsoExistsInSoureOrg, orgIdToUsernamesInTargetOrgThatAlsoExistsInSoureOrg, CheckUserConflictResult.LetCustomerStopOrContinue);
        }

        // Continue is returned only when all four maps are empty. All four maps are returned in
        // every case, including empty ones.
        return (orgIdToUsersToDelete, orgIdToUsersToDeleteOrAddEmail, orgIdToEmailsInTargetOrgThatAlsoExistsInSoureOrg, orgIdToUsernamesInTargetOrgThatAlsoExistsInSoureOrg, CheckUserConflictResult.Continue);
    }

    /// <summary>
    /// Logs at Warning level. Each non-empty map gets a header line, then one line per target
    /// organization in the form "orgId -&gt; a,b".
    /// </summary>
    private void PrintUserConflictLetCustomerChooseToConitnueOrNotLog(
        IDictionary<Guid, List<string>> orgIdToEmailsInTargetOrgThatAlsoExistsInSoureOrg,
        IDictionary<Guid, List<string>> orgIdToUsernamesInTargetOrgThatAlsoExistsInSoureOrg, ILogger logger)
    {
        if (orgIdToEmailsInTargetOrgThatAlsoExistsInSoureOrg.Count != 0)
        {
            logger.Warning(
                "We found users in the target organization have the same email as those from the source organization. If you continue, we will keep the users in the target organization, but none of the application data for the source organization users will be moved.\nThe format is orgId -> list of emails.");

            foreach (var kvp in orgIdToEmailsInTargetOrgThatAlsoExistsInSoureOrg)
            {
                // String.Join with "," flattens the list, so ["a@x","b@x"] prints as "a@x,b@x".
                logger.Warning($"{kvp.Key} -> {String.Join(",", kvp.Value)}");
            }
        }

        if (orgIdToUsernamesInTargetOrgThatAlsoExistsInSoureOrg.Count != 0)
        {
            logger.Warning(
                "We found users without emails in the target organization have the same username with the users without emails from the source organization.If you continue, we will keep the users in the target organization, but none of the application data for the source organization users will be moved.\nThe format is orgId -> list of usernames.");
            foreach (var kvp in orgIdToUsernamesInTargetOrgThatAlsoExistsInSoureOrg)
            {
                logger.Warning($"{kvp.Key} -> {String.Join(",", kvp.Value)}");
            }
        }
    }


    /// <summary>
    /// Logs at Error level for the two blocking maps. Each non-empty map gets its own header, so
    /// both groups appear when both are present.
    /// </summary>
    private void PrintUserConflictBlockLog(IDictionary<Guid, List<string>> orgIdToUsersToDeleteOrDeleteEmail,
        IDictionary<Guid, IDictionary<string, List<string>>> orgIdToUsersToDeleteOrAddEmail, ILogger logger)
    {
        if (orgIdToUsersToDeleteOrDeleteEmail.Count != 0)
        {
            logger.Error(
                "We found users with emails in the target organization have same username with users without emails from the source organization. Please delete target user's email(make it empty) or delete whole user. If it is admin user that can not be deleted, we can only delete the email\nThe format is orgId -> list of usernames.");

            foreach (var kvp in orgIdToUsersToDeleteOrDeleteEmail)
            {
                logger.Error($"{kvp.Key} -> {String.Join(",", kvp.Value)}");
            }
        }

        if (orgIdToUsersToDeleteOrAddEmail.Count != 0)
        {
            logger.Error(
                "We found users without emails in the target organization have the same username with users with emails from the source organization. Please configure email from the list to related target user or delete whole target user. If it is admin user that can not be deleted, we can configure the email.\nThe format is orgId -> username -> (emails could be chose to change)");
            foreach (var kvp in orgIdToUsersToDeleteOrAddEmail)
            {
                var orgId = kvp.Key;
                // The nested map produces one line per target username, as "orgId -> username ->
                // email1,email2", listing the source emails that could be assigned to that user.
                foreach (var kvpUsernameToEmail in kvp.Value)
                {
                    var username = kvpUsernameToEmail.Key;
                    var emails = kvpUsernameToEmail.Value;
                    logger.Error($"{orgId} -> {username} -> {String.Join(",", emails)}");
                }
            }
        }
    }
}
