/*
 * Command-line tool that moves or merges identity organizations between SQL Server databases and
 * updates the related Orchestrator data. Main parses either migrate or merge options. Each path
 * first checks the organization GUID lists against the identity databases, then the Orchestrator
 * connection, and only then does the work. Migration creates tenants in the target, moves each
 * organization, can finish with a service fabric data step, or rolls back instead; merging pairs
 * organizations and then updates Orchestrator references from the merge results. Everything logs
 * through one static Serilog logger, which must be created first, and the process exits with 0 or
 * -1.
 */
using CommandLine;
using DataMigrator.Cli.Database;
using DataMigrator.Cli.Migrators;
using DataMigrator.Orchestrator.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using OrganizationMigrationApp.Options;
using OrganizationMigrationApp.Orchestrator.Migrators;
using Serilog;
using System.Reflection;
using UiPath.IdentityServer.Application.Services;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Common;
using static UiPath.IdentityServer.Common.Constants;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Extensions;
using UiPath.IdentityServer.PartitionMerge.Clients;
using UiPath.IdentityServer.PartitionMerge.Clients.Identity;
using UiPath.IdentityServer.PartitionMerge;
using UiPath.IdentityServer.PartitionMerge.Entities;
using UiPath.IdentityServer.PartitionMove;
using UiPath.PartitionMove.Extensions;
using UiPath.Platform.Partition.Move.Sql;
using UiPath.Platform.Partition.Move.Sql.Interface;
using UiPath.Platform.Partition.Move;
using UiPath.Platform.Logging.Abstractions;
using IdentityServer4.EntityFramework.DbContexts;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using IdentityServer4.EntityFramework.Options;

namespace OrganizationMigrationApp;

public class Program
{
    /// <summary>
    /// Exit code for any failed validation or step; helpers also return it inside tuples so callers
    /// can compare against it.
    /// </summary>
    private const int DefaultErrorCode = -1;
    /// <summary>
    /// Exit code returned when a command finishes; helpers also use it to mean a validation passed.
    /// </summary>
    private const int DefaultSuccessCode = 0;

    /// <summary>
    /// Shared by every method and assigned only in SetupLog, so it is null until Main has called
    /// that method.
    /// </summary>
    private static Serilog.ILogger Logger;

    /// <summary>
    /// Returns the process exit code. Exactly one of the three MapResult handlers runs, chosen by
    /// the verb the parser matched; each returns a task of the exit code, so the parse-error path
    /// is wrapped as a completed task to match.
    /// </summary>
    public static async Task<int> Main(string[] args)
    {
        // Must come before parsing because every handler, including validation, writes through
        // Logger.
        SetupLog();
        return await new Parser().ParseArguments<MigrateOptions, MergeOptions>(args)
            .MapResult(
                (MigrateOptions migrateOptions) => RunMigrationAsync(migrateOptions),
                (MergeOptions mergeOptions) => RunMergeAsync(mergeOptions),
                (errors) => HandleParseError(errors));
    }

    /// <summary>
    /// Sends each entry to a new log file in the working directory, named from the local start
    /// time, and to the console. The file template adds date, time zone and exception details that
    /// the shorter console template leaves out.
    /// </summary>
    private static void SetupLog()
    {
        string logFile = "identity_migration_" + DateTime.Now.ToString("yyyy-dd-M--HH-mm-ss") + ".log";
        Logger = new LoggerConfiguration()
                     .WriteTo.File(logFile, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}")
                     .WriteTo.Console(outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}")
                     .CreateLogger();
    }

    /// <summary>
    /// Runs three gates in order and stops at the first failure: organization lists and identity
    /// databases, then the Orchestrator connection, then the migration or rollback itself. Each
    /// failure maps to exit code -1.
    /// </summary>
    private static async Task<int> RunMigrationAsync(MigrateOptions migrateOptions)
    {
        // Source organizations are looked up in the source identity database and destination
        // organizations in the destination one. On success the two lists are parallel, so index i
        // of each forms one pair.
        var (sourceOrganizationGuids, destinationOrganizationGuids, errorCode) =
            ValidateSourceAndDestinationOrgsInput(migrateOptions.SourceOrganizations, migrateOptions.DestinationOrganizations, migrateOptions.SourceIdentityConnectionString, migrateOptions.DestinationConnectionString);
        if (errorCode == DefaultErrorCode)
        {
            return DefaultErrorCode;
        }

        (migrateOptions, var passValidateCheck) = ValidateMigrateInput(migrateOptions);
        if (!passValidateCheck)
        {
            return DefaultErrorCode;
        }

        if (!await RunMigrationForOrganizationsAsync(migrateOptions, sourceOrganizationGuids, destinationOrganizationGuids))
        {
            return DefaultErrorCode;
        }

        return DefaultSuccessCode;
    }

    /// <summary>
    /// Returns the options alongside the result because it may rewrite PlatformUrl. Only the source
    /// Orchestrator connection is checked here, since the identity databases were already checked
    /// during organization validation.
    /// </summary>
    private static (MigrateOptions migrateOptions, bool passValidateCheck) ValidateMigrateInput(MigrateOptions migrateOptions)
    {
        if (!string.IsNullOrEmpty(migrateOptions.PlatformUrl))
        {
            migrateOptions.PlatformUrl = migrateOptions.PlatformUrl.TrimEnd('/');
        }

        Logger.Information("Validating source orchestrator database connection...");
        if (!CheckOrchestratorDbConnection(migrateOptions.SourceOrchestratorConnectionString))
        {
            return (migrateOptions, false);
        }

        return (migrateOptions, true);
    }

    /// <summary>
    /// Read-only lookup of one partition by its GlobalId. A missing partition is logged and
    /// reported as false, which makes the caller abandon the whole run.
    /// </summary>
    private static bool CheckOrganizationExists(ApplicationDbContext applicationDbContext, Guid orgId)
    {
        var organization = applicationDbContext.Partitions
                                               .AsNoTracking()
                                               .Where(x => x.GlobalId.Equals(orgId))
                                               .FirstOrDefault();

        if (organization == null)
        {
            Logger.Error("Can not find organization {orgId}.", orgId);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Both organization lists are validated against the destination identity database, since the
    /// merge itself only reads and writes that connection string. Neither the merge results nor the
    /// Orchestrator update is checked for success here, so the method returns 0 once both finish
    /// without throwing.
    /// </summary>
    private static async Task<int> RunMergeAsync(MergeOptions mergeOptions)
    {
        var (sourceOrganizationGuids, destinationOrganizationGuids, errorCode) =
            ValidateSourceAndDestinationOrgsInput(mergeOptions.SourceOrganizations, mergeOptions.DestinationOrganizations, mergeOptions.DestinationIdentityConnectionString,
                                                  mergeOptions.DestinationIdentityConnectionString);
        if (errorCode == DefaultErrorCode)
        {
            return DefaultErrorCode;
        }

        if (!ValidateMergeInput(mergeOptions, sourceOrganizationGuids, destinationOrganizationGuids))
        {
            return DefaultErrorCode;
        }

        // Merges run first because the Orchestrator update needs their results to know what
        // changed for each pair.
        var mergeResultList = await RunMergeOrganizationsAsync(mergeOptions, sourceOrganizationGuids, destinationOrganizationGuids);

        await RunUpdateOrchestratorReferenceAsync(mergeOptions, sourceOrganizationGuids, destinationOrganizationGuids, mergeResultList);

        return DefaultSuccessCode;
    }

    /// <summary>
    /// Builds three contexts against the same connection string, each using its own assembly as the
    /// migrations assembly, and the two IdentityServer4 stores using the "identity" schema. Each
    /// gets a trivial query, so one unreachable database or failed login makes the whole check
    /// fail. The application context is returned even on failure, but callers use it only when the
    /// flag is true.
    /// </summary>
    private static (ApplicationDbContext db, bool passValidateCheck) CheckIdentityDbConnection(string identityConnectionString, string source)
    {
        var db = new ApplicationDbContext(new DbContextOptionsBuilder<ApplicationDbContext>()
                                          .UseSqlServerWithMigrations(identityConnectionString,
                                                                      typeof(ApplicationDbContext).GetTypeInfo().Assembly.GetName().Name).Options);
        var configurationDbContext = new IdentityServerConfigurationDbContext(new DbContextOptionsBuilder<IdentityServerConfigurationDbContext>()
                                                                           .UseSqlServerWithMigrations(identityConnectionString,
                                                                                typeof(IdentityServerConfigurationDbContext).GetTypeInfo().Assembly.GetName().Name).Options,
                                                                           new ConfigurationStoreOptions {DefaultSchema = "identity"},
                                                                           logWarningForMissingMigration: false);
        var persistentGrantsDbContext = new PersistedGrantDbContext(new DbContextOptionsBuilder<PersistedGrantDbContext>()
                                                                           .UseSqlServerWithMigrations(identityConnectionString,
                                                                                typeof(PersistedGrantDbContext).GetTypeInfo().Assembly.GetName().Name).Options,
                                                                           new OperationalStoreOptions() { DefaultSchema = "identity" });

        try
        {
            // The label only selects which log message is written; the connection checks are the
            // same for source and target.
            if(source == "source")
            {
                Logger.Information("Validating source identity database connection...");
            }
            else
            {
                Logger.Information("Validating target identity database connection...");
            }
           
            // A cheap query that forces a real connection and login, since building a context
            // alone opens nothing.
            db.Database.ExecuteSqlRaw("SELECT 1");
            configurationDbContext.Database.ExecuteSqlRaw("SELECT 1");
            persistentGrantsDbContext.Database.ExecuteSqlRaw("SELECT 1");
            Logger.Information("Success!");
        }
        catch (Exception e)
        {
            Logger.Error(e, "Failed to connect to identity database.");
            return (db, false);
        }

        return (db, true);
    }

    /// <summary>
    /// Connection check for the Orchestrator database, reporting failure as false instead of
    /// throwing so callers can return an exit code.
    /// </summary>
    private static bool CheckOrchestratorDbConnection(string orchestratorConnectionString)
    {
        var orchestratorDbContext = new OrchestratorDbContext(new DbContextOptionsBuilder<OrchestratorDbContext>()
                                                              .UseSqlServer(orchestratorConnectionString).Options
        );

        try
        {
            Logger.Information("Validating orchestrator database connection...");

            orchestratorDbContext.Database.ExecuteSqlRaw("SELECT 1");
            Logger.Information("Success!");
        }
        catch (Exception e)
        {
            Logger.Error("Failed to connect to orchestrator database", e);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Connection strings are run through the encrypt-option helper before any real work;
    /// validation earlier used the raw strings. Identity services are built on the destination
    /// database and Orchestrator services on the source Orchestrator database. Both providers are
    /// disposed when the method returns, including the early false returns.
    /// </summary>
    private static async Task<bool> RunMigrationForOrganizationsAsync(MigrateOptions migrateOptions, List<Guid> sourceOrganizationGuids, List<Guid> destinationOrganizationGuids)
    {
        var sourceIdentityConnectionString = ConnectionStringHelper.HandleEncryptOptionForConnectionString(migrateOptions.SourceIdentityConnectionString);
        var destinationConnectionString = ConnectionStringHelper.HandleEncryptOptionForConnectionString(migrateOptions.DestinationConnectionString);
        var sourceOrchestratorConnectionString = ConnectionStringHelper.HandleEncryptOptionForConnectionString(migrateOptions.SourceOrchestratorConnectionString);
        var identityServiceCollection = ConfigureIdentityServices(destinationConnectionString);
        var orchestratorServiceCollection = ConfigureOrchestratorServices(sourceOrchestratorConnectionString);
        using (var identityServiceProvider = identityServiceCollection.BuildServiceProvider())
        using (var orchestratorServiceProvider = orchestratorServiceCollection.BuildServiceProvider())
        {
            var partitionMover = identityServiceProvider.GetService<PartitionMover>();
            var orchestratorPartitionMigrator = orchestratorServiceProvider.GetService<OrchestratorPartitionMigrator>();

            // Compatibility between source and destination identity databases is checked before
            // anything is written, for both migration and rollback.
            await partitionMover.CheckDatabasesCompatibleAsync(sourceIdentityConnectionString, destinationConnectionString);
            var totalNumOfOrg = sourceOrganizationGuids.Count;
            var watch = System.Diagnostics.Stopwatch.StartNew();

            if (!migrateOptions.RunRollback)
            {
                // A null result means the tenant IDs could not be read, and the migration stops
                // before any tenant is created in the target.
                var tenantIds = await orchestratorPartitionMigrator.GetTenantIdsAsync(sourceOrganizationGuids, sourceOrchestratorConnectionString, CancellationToken.None);
                if (tenantIds == null)
                {
                    return false;
                }

                // Tenants are created in the target for every destination organization before any
                // data is moved. The tenant list is read by the same index as the destination
                // list.
                await CreateTenants(identityServiceProvider, destinationOrganizationGuids, tenantIds, migrateOptions.PlatformUrl, migrateOptions.OmsS2sClientSecret);

                Logger.Information("Start to migrate organizations(tenants) from source DB to target DB with organization(tenant) Id: {@tenantNames}", string.Join(",", sourceOrganizationGuids));
                foreach (var db in sourceOrganizationGuids)
                {
                    // Organizations move one at a time in input order; the organization GUID is
                    // passed both as the ID and, as a string, as its name. An exception here stops
                    // the loop and leaves organizations that were already moved in place.
                    await partitionMover.RunMigrationForOrganizationAsync(db, sourceIdentityConnectionString, destinationConnectionString, db.ToString(), migrateOptions.MigrateMsiToSf);
                }

                Logger.Information("Successfully migrated {@count} organizations(tenants) from source DB to target DB.", totalNumOfOrg);
                
                if (migrateOptions.MigrateMsiToSf)
                {
                    // This step runs only after every organization has moved. A failure here
                    // ends the run with an error exit code.
                    if (await RunSfMigrateAsync(migrateOptions) != DefaultSuccessCode)
                    {
                        return false;
                    }
                }
            }
            else
            {
                Logger.Information("Start to rollback organizations(tenants) from source DB to target DB with organization(tenant) names: {@tenantNames}", string.Join(",", sourceOrganizationGuids));

                foreach (var db in sourceOrganizationGuids)
                {
                    // Rollback needs only the destination connection string, because it undoes
                    // data on the target for each source organization GUID.
                    await partitionMover.RunRollbackForOrganizationAsync(db, destinationConnectionString, db.ToString(), true);
                }

                Logger.Information("Successfully rolled back {@count} organizations(tenants) on target DB.", totalNumOfOrg);
            }
            watch.Stop();

            Logger.Information("Spent {@numOfSeconds} seconds totally.", watch.Elapsed.TotalSeconds);
        }

        return true;
    }

    /// <summary>
    /// Builds one options object for the destination database and a factory that returns a new
    /// context on each call, so each migrator can open contexts of its own. The K8S migrator runs
    /// before the SAML2 one, and an exception in the first skips the second. Returns 0 or -1,
    /// matching the tool's exit codes.
    /// </summary>
    private static async Task<int> RunSfMigrateAsync(MigrateOptions migrateOptions)
    {
        var applicationDbOptionsDestination = DbContextUtils.GetOptions<ApplicationDbContext>(ConnectionStringHelper.HandleEncryptOptionForConnectionString(migrateOptions.DestinationConnectionString));
        Func<ApplicationDbContext> destinationDbContextFactory = () => new ApplicationDbContext(applicationDbOptionsDestination);

        try
        {
            await new K8SMigrator(
                                  destinationDbContextFactory,
                                  migrateOptions.BatchSize,
                                  Logger)
                  .MigrateAsync();

            await new K8sSaml2Migrator(
                                       Logger,
                                       destinationDbContextFactory,
                                       new CertificateService(Microsoft.Extensions.Options.Options.Create(new AppSettings()
                                           {Saml2ValidCertificateOnly = migrateOptions.ValidCertificateOnly}))
                                      ).MigrateAsync();
            return 0;
        }
        catch (Exception e)
        {
            Logger.Error(e, "An error occurred while migrating service fabric data.");
            return -1;
        }
    }

    /// <summary>
    /// Splits each comma list, trims entries and drops blank ones, so "a, ,b" becomes two entries.
    /// The lists must be non-empty, equal in length and all valid GUIDs, and no source may equal
    /// the destination at the same position. Only after that are both databases reached and every
    /// organization confirmed to exist. Any failure returns null lists with the error code.
    /// </summary>
    private static (List<Guid> sourceOrganizationGuids, List<Guid> destinationOrganizationGuids, int errorCode)
        ValidateSourceAndDestinationOrgsInput(string? sourceOrganizations, string? destinationOrganizations, string? connectionStringForSourceOrgs, string? connectionForDestinationOrgs)
    {
        var sourceOrganizationsList = sourceOrganizations.Split(',').Select(s => s.Trim()).Where(w => !string.IsNullOrWhiteSpace(w)).ToList();
        var destinationOrganizationsList = destinationOrganizations.Split(',').Select(s => s.Trim()).Where(w => !string.IsNullOrWhiteSpace(w)).ToList();
        if (sourceOrganizationsList.Count == 0 || destinationOrganizationsList.Count == 0)
        {
            Logger.Error("No sourceOrganizations or destinationOrganizations input.");
            return (null, null, DefaultErrorCode);
        }

        if (sourceOrganizationsList.Count != destinationOrganizationsList.Count)
        {
            Logger.Error("Number of sourceOrganizations, destinationOrganizations and destinationTenantIds in the input are not same.");
            return (null, null, DefaultErrorCode);
        }

        var sourceOrganizationGuids = new List<Guid>();
        var destinationOrganizationGuids = new List<Guid>();
        // Pairing is positional: source entry i is merged or migrated into destination entry i.
        // The same GUID may still appear in different positions.
        for (int i = 0; i < sourceOrganizationsList.Count; i++)
        {
            if (!Guid.TryParse(sourceOrganizationsList[i], out Guid sourceGuid))
            {
                Logger.Error("Source organization partition ID {sourceOrganizationId} is not valid Guid.", sourceOrganizationsList[i]);
                return (null, null, DefaultErrorCode);
            }

            if (!Guid.TryParse(destinationOrganizationsList[i], out Guid destinationGuid))
            {
                Logger.Error("Destination organization partition ID {destinationOrganizationId} is not valid Guid.", destinationOrganizationsList[i]);
                return (null, null, DefaultErrorCode);
            }

            if (sourceGuid == destinationGuid)
            {
                Logger.Error("Source orgnization ID could not be same as destination organization ID as {sourceOrganizationId}.", sourceGuid);
                return (null, null, DefaultErrorCode);
            }

            sourceOrganizationGuids.Add(sourceGuid);
            destinationOrganizationGuids.Add(destinationGuid);
        }

        // Source organizations are checked fully before the destination database is contacted, so
        // a bad source input fails without touching the target.
        var (sourceDb, passIdentitySourceDbValidateCheck) = CheckIdentityDbConnection(connectionStringForSourceOrgs, "source");
        if (!passIdentitySourceDbValidateCheck)
        {
            return (null, null, DefaultErrorCode);
        }

        Logger.Information("Validating if source organizations exist in identity database...");
        foreach (var orgId in sourceOrganizationGuids)
        {
            if (!CheckOrganizationExists(sourceDb, orgId))
            {
                return (null, null, DefaultErrorCode);
            }
        }

        Logger.Information("Success!");

        var (destinationDb, passIdentityDestinationDbValidateCheck) = CheckIdentityDbConnection(connectionForDestinationOrgs, "target");
        if (!passIdentityDestinationDbValidateCheck)
        {
            return (null, null, DefaultErrorCode);
        }

        Logger.Information("Validating if target organizations exist in identity database...");
        foreach (var orgId in destinationOrganizationGuids)
        {
            if (!CheckOrganizationExists(destinationDb, orgId))
            {
                return (null, null, DefaultErrorCode);
            }
        }
        Logger.Information("Success!");

        return (sourceOrganizationGuids, destinationOrganizationGuids, DefaultSuccessCode);
    }

    /// <summary>
    /// Runs the user conflict check against the destination identity database and then the
    /// Orchestrator connection check. The Orchestrator check only runs after the conflict decision
    /// allows the run to continue.
    /// </summary>
    private static bool ValidateMergeInput(MergeOptions mergeOptions, List<Guid> sourceOrganizationGuids, List<Guid> destinationOrganizationGuids)
    {
        Logger.Information("Validating if there is merge conflict for users...");
        var destinationIdentityConnectionString = ConnectionStringHelper.HandleEncryptOptionForConnectionString(mergeOptions.DestinationIdentityConnectionString);
        var serviceCollection = ConfigureIdentityServices(destinationIdentityConnectionString);
        using (var serviceProvider = serviceCollection.BuildServiceProvider())
        {
            var partitionMerger = serviceProvider.GetService<PartitionMerger>();
            // The conflict check receives the raw destination connection string, while the service
            // collection was built from the processed one.
            var checkUserConflictResult = partitionMerger.CheckIfUsersHaveConflict(mergeOptions.DestinationIdentityConnectionString, sourceOrganizationGuids, destinationOrganizationGuids, Logger).IsUserConflict;
            // A conflict proceeds without prompting only when ContinueWithUserConflict is set.
            // Otherwise the operator must confirm at the console. A blocking conflict stops the run,
            // and any other result passes.
            switch (checkUserConflictResult)
            {
                case CheckUserConflictResult.BlockByConflict:
                    return false;
                case CheckUserConflictResult.LetCustomerStopOrContinue:

                    if (mergeOptions.ContinueWithUserConflict)
                    {
                        Logger.Information("Continue with user conflict since ContinueWithUserConflict is enabled.");
                        break;
                    }
                    if (!UserInputContinue())
                    {
                        return false;
                    }
                    break;
                default:
                    break;
            }
        }
        
        Logger.Information("Success!");
        
        if (!CheckOrchestratorDbConnection(mergeOptions.SourceOrchestratorConnectionString))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Asks up to 10 times at the console. Answers are trimmed and lowercased, so " Y " counts as
    /// yes and "N" as no. Any other answer uses one attempt, and after the tenth invalid answer the
    /// method returns false, treating exhaustion the same as choosing not to continue.
    /// </summary>
    private static bool UserInputContinue()
    {
        var desiredInput = true;
        var attempts = 0;
        var maxAttempts = 10;

        while (attempts < maxAttempts)
        {
            Logger.Information("Do you want to continue? Type (y/n): ");
            var input = Console.ReadLine().Trim().ToLower();
            attempts++;

            if (input == "y" && desiredInput == true)
            {
                Logger.Information("Correct input. Continuing...");
                return true;
            }
            else if (input == "n")
            {
                Logger.Information("You chose to not continue. Exiting...");
                return false;
            }
            else
            {
                Logger.Information($"Invalid input. Please type 'y' or 'n'. Attempt {attempts}/{maxAttempts}.");
            }
        }

        Logger.Information("Maximum attempts reached. Exiting...");
        return false;
    }

    /// <summary>
    /// Merges pairs in list order, one at a time, and keeps each result in that order. An exception
    /// from one merge ends the loop and the whole command, leaving the pairs already merged in
    /// place.
    /// </summary>
    private static async Task<List<MergeResultDto>> RunMergeOrganizationsAsync(MergeOptions mergeOptions, List<Guid> sourceOrganizationGuids, List<Guid> destinationOrganizationGuids)
    {
        var identityConnectionString = ConnectionStringHelper.HandleEncryptOptionForConnectionString(mergeOptions.DestinationIdentityConnectionString);
        var serviceCollection = ConfigureIdentityServices(identityConnectionString);
        var resultDtoList = new List<MergeResultDto>();
        using (var serviceProvider = serviceCollection.BuildServiceProvider())
        {
            var partitionMerger = serviceProvider.GetService<PartitionMerger>();
            for (int i = 0; i < sourceOrganizationGuids.Count; i++)
            {
                // Passes the default cancellation token, so a merge cannot be cancelled from here.
                var result = await partitionMerger.RunMergeForOrganizationsAsync(sourceOrganizationGuids[i], destinationOrganizationGuids[i], identityConnectionString, default);
                resultDtoList.Add(result);
            }
        }

        return resultDtoList;
    }

    /// <summary>
    /// For each pair, finds the merge result that matches both source and destination GUIDs and
    /// passes it to the Orchestrator migrator. If no result matches, null is passed on.
    /// </summary>
    private static async Task RunUpdateOrchestratorReferenceAsync(MergeOptions mergeOptions, List<Guid> sourceOrganizationGuids, List<Guid> destinationOrganizationGuids, List<MergeResultDto> mergeResultList)
    {
        var orchestratorConnectionString = ConnectionStringHelper.HandleEncryptOptionForConnectionString(mergeOptions.SourceOrchestratorConnectionString);
        var serviceCollection = ConfigureOrchestratorServices(orchestratorConnectionString);
        using (var serviceProvider = serviceCollection.BuildServiceProvider())
        {
            var orchestratorPartitionMigrator = serviceProvider.GetService<OrchestratorPartitionMigrator>();

            for (int i = 0; i < sourceOrganizationGuids.Count; i++)
            {
                var result = mergeResultList.FirstOrDefault(x => x.SourceOrganizationId == sourceOrganizationGuids[i] && x.TargetOrganizationId == destinationOrganizationGuids[i]);
                await orchestratorPartitionMigrator.RunMergeForOrganizationsAsync(sourceOrganizationGuids[i], destinationOrganizationGuids[i], result, orchestratorConnectionString, default);
            }
        }
    }

    /// <summary>
    /// Entry i of the tenant list belongs to entry i of the organization list, so the tenant list
    /// must be at least as long as the organization list. Creation stops at the first failure, and
    /// earlier tenants are not removed.
    /// </summary>
    private static async Task CreateTenants(ServiceProvider serviceProvider, List<Guid> organizationsIds, List<Guid> tenantIds, string platformUrl, string omsS2sClientSecret)
    {
        var tenantCreater = serviceProvider.GetService<TenantCreator>();

        for (var i = 0; i < organizationsIds.Count; i++)
        {
            var organizationId = organizationsIds[i];
            var tenantId = tenantIds[i];
            // Uses the first eight characters of the GUID text; for organization 0a1b2c3d-... the
            // name is tenant_0a1b2c3d.
            var tenantName = $"tenant_{organizationId.ToString().Substring(0, 8)}";
            try
            {
                await tenantCreater.CreateTenantAsync(organizationId.ToString(), tenantId, tenantName, platformUrl, omsS2sClientSecret);
            }
            catch (Exception ex)
            {
                // Wraps any creation error with the organization ID, tenant name and platform URL;
                // the client secret is named but not written into the message.
                throw new PartitionMergeException($"Can not create tenant ID with target organiztion ID {organizationId.ToString()}, tenant name {tenantName}, platform url {platformUrl} and OMS S2S client secret. Please check if you input is correct.", ex);
            }
        }
    }

    /// <summary>
    /// Prints each parse error to the console only, not to the log file, and gives exit code -1.
    /// </summary>
    private static Task<int> HandleParseError(IEnumerable<Error> errors)
    {
        foreach (var error in errors)
        {
            Console.WriteLine(error.ToString());
        }

        return Task.FromResult(-1);
    }

    /// <summary>
    /// Each call builds a new collection, reading appsettings.Development.json from the working
    /// directory. The file is marked as not optional, so a missing file throws when the
    /// configuration is built. The migrator is a singleton, while its database context is scoped.
    /// </summary>
    private static IServiceCollection ConfigureOrchestratorServices(string orchestratorConnectionString)
    {
        var configuration = new ConfigurationBuilder()
                            .AddJsonFile("appsettings.Development.json", false)
                            .Build();

        var serviceCollection = new ServiceCollection();
        serviceCollection.AddSingleton<IConfiguration>(configuration);
        serviceCollection.AddLogging(configure => configure.AddConsole());

        serviceCollection.AddDbContext<OrchestratorDbContext>(
            option => option.UseSqlServer(orchestratorConnectionString),
            ServiceLifetime.Scoped,
            ServiceLifetime.Scoped);

        serviceCollection.AddSingleton<OrchestratorPartitionMigrator>();
        serviceCollection.AddUiPathLogging(o => o.ShowPii = true);
        return serviceCollection;
    }

    /// <summary>
    /// Registers everything PartitionMover, PartitionMerger and TenantCreator depend on, with all
    /// three identity contexts sharing one connection string. Both store options objects are
    /// registered as singletons so the IdentityServer4 contexts are resolved with the "identity"
    /// schema.
    /// </summary>
    private static IServiceCollection ConfigureIdentityServices(string identityServerConnectionString)
    {
        var configuration = new ConfigurationBuilder()
                            .AddJsonFile("appsettings.Development.json", false)
                            .Build();

        var serviceCollection = new ServiceCollection();

        var configurationStoreOptions = new ConfigurationStoreOptions { DefaultSchema = "identity" };
        var operationalStoreOptions = new OperationalStoreOptions { DefaultSchema = "identity" };

        serviceCollection.AddSingleton(configurationStoreOptions);
        serviceCollection.AddSingleton(operationalStoreOptions);
        serviceCollection.AddSingleton<IConfiguration>(configuration);
        serviceCollection.AddLogging(configure => configure.AddConsole());
        serviceCollection.AddDbContext<IdentityServerConfigurationDbContext>(
            option => option.UseSqlServer(identityServerConnectionString),
            ServiceLifetime.Scoped,
            ServiceLifetime.Scoped);

        serviceCollection.AddDbContext<ApplicationDbContext>(
            option => option.UseSqlServer(identityServerConnectionString),
            ServiceLifetime.Scoped,
            ServiceLifetime.Scoped);

        serviceCollection.AddDbContext<PersistedGrantDbContext>(option => option.UseSqlServer(identityServerConnectionString),
                                       ServiceLifetime.Scoped,
                                       ServiceLifetime.Scoped);

        serviceCollection.AddSingleton<SqlDatabaseReplicator>();
        serviceCollection.AddSingleton<ITableReplicator, TableReplicator>();
        serviceCollection.AddSingleton<IIdentityTableCleaner, IdentityTableCleaner>();
        serviceCollection.AddSingleton<IPartitionDataCleaner, PartitionDataCleaner>();
        serviceCollection.AddSingleton<PartitionMover>();
        serviceCollection.AddSingleton<PartitionMerger>();
        // Two different classes share the name PartitionDbContextHelper, so both are written with
        // full namespaces to register each of them.
        serviceCollection.AddSingleton<UiPath.IdentityServer.PartitionMove.PartitionDbContextHelper>();
        serviceCollection.AddSingleton<UiPath.IdentityServer.PartitionMerge.PartitionDbContextHelper>();
        serviceCollection.AddSingleton<IIdentityClient, IdentityClient>();
        serviceCollection.AddSingleton<TenantCreator>();
        serviceCollection.AddSingleton<DbReplicationFinalizer>();

        serviceCollection.AddUiPathPartitionMoveLibrary();
        // Binds the WorkerAppSettings section of the JSON file so injected services can read it as
        // options.
        serviceCollection.Configure<WorkerAppSettings>(configuration.GetSection("WorkerAppSettings"));
        serviceCollection.AddUiPathLogging(o => o.ShowPii = true);

        return serviceCollection;
    }
}
