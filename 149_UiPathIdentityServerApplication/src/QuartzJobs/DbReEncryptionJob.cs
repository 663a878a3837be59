/*
 * Runs as a scheduled Quartz job that moves external identity provider client secrets and
 * directory connection configurations from plaintext columns into encrypted columns. For each
 * table it runs three steps in a fixed order: encrypt plaintext rows with the default protector
 * and record the provider's active key name, hand each configured KMS test partition and its
 * fetched key to the worker for re-encryption, then null the plaintext column on rows that already
 * hold ciphertext and a key name. Each step catches and logs its own exceptions, so a failing step
 * does not stop the later ones. The encrypt and clear steps touch at most 1000 rows per run, so
 * large backlogs take several runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Duende.IdentityServer.Extensions;
using Duende.IdentityServer.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;
using Quartz;
using UiPath.DataProtection;
using UiPath.IdentityServer.Application.ExtensionMethods;
using UiPath.IdentityServer.Application.FeatureFlags;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using ExternalIdentityProvider = UiPath.IdentityServer.Application.Models.ExternalIdentityProvider;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.Helpers;
using UiPath.IdentityServer.Application.KMS;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.IdentityServer.Application.QuartzJobs;

/// <summary>
/// Quartz will not start a second execution of this job while one is still running, so two runs
/// never work on the same batch at once.
/// </summary>
[DisallowConcurrentExecution]
public class DbReEncryptionJob : QuartzJobRunner, IJob
{
    private readonly IUiPathLogger<DbReEncryptionJob> _logger;
    private readonly ApplicationDbContext _appDbContext;

    private readonly IDatabaseProtectionProvider _databaseProtectionProvider;
    private readonly IUiPathDataProtector _dataProtector;
    /// <summary>
    /// The setting key and the minutes value are only handed to the base runner together with the
    /// feature flag, which decides how they are used.
    /// </summary>
    private const string JobSettingKey = "DbReEncryptionJob";
    private const int MinMinutesAfterTheLastJob = 10;
    private readonly List<Guid> _kmsTestPartitions;
    private readonly IKmsClient _kmsClient;
    private readonly IDbReEncryptionWorker _dbReEncryptionWorker;

    public DbReEncryptionJob(ApplicationDbContext appDbContext,
        IDatabaseProtectionProvider databaseProtectionProvider,
        IQuartzJobManager quartzJobManager,
        IUiPathLogger<DbReEncryptionJob> logger,
        IOptionsSnapshot<IdentityFeatureFlags> featureFlags, IOptions<AppSettings> options, IKmsClient kmsClient, IDbReEncryptionWorker dbReEncryptionWorker)
        : base(quartzJobManager, featureFlags.Value.EnableDbReEncryptionJob, logger, JobSettingKey, MinMinutesAfterTheLastJob)
    {
        _appDbContext = appDbContext;
        _databaseProtectionProvider = databaseProtectionProvider;
        // One protector is created per job instance and reused for every row this run encrypts.
        _dataProtector = _databaseProtectionProvider.CreateDefaultProtector();
        // A missing setting becomes an empty list, so both re-encryption steps then loop zero
        // times and do nothing.
        _kmsTestPartitions = options.Value.KmsEnabledTestPartitions ?? new List<Guid>();
        _dbReEncryptionWorker = dbReEncryptionWorker;
        _kmsClient = kmsClient;
        _logger = logger;
    }

    /// <summary>
    /// Encrypting before clearing matters: the clear steps only touch rows that already have an
    /// encrypted value and a key name, so plaintext is never dropped from a row that has no
    /// ciphertext.
    /// </summary>
    protected override async Task RunJobAsync()
    {
        await EncryptExternalIdentityProviders();
        await ReEncryptExternalIdentityProviders();
        await ClearUnencryptedExternalIdentityProvidersColumn();

        await EncryptDirectoryConnections();
        await ReEncryptDirectoryConnections();
        await ClearUnencryptDirectoryConnectionsColumn();
    }

    /// <summary>
    /// The first re-encryption job that will be executed after the upgrade.
    /// It will determine which DB columns have unencrypted Client Secrets and update them to encrypted, if any
    /// </summary>
    public async Task EncryptExternalIdentityProviders()
    {
        _logger.LogInformation("Start encrypting unencrypted ExternalIdentityProviders");

        try
        {
            // The work is in a separate virtual method so that this wrapper only logs the start
            // and turns failures into warnings.
            await EncryptIdp();
        }
        catch (DbUpdateConcurrencyException)
        {
            _logger.LogWarning("DbUpdateConcurrencyException while encrypting unencrypted ExternalIdentityProviders");
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to encrypted unencrypted ExternalIdentityProviders with exception {ex}", ex.AsNotPii());
        }
    }

    public virtual async Task EncryptIdp()
    {
        // Picks at most 1000 rows that still hold a plaintext secret and no encrypted one; with
        // 2500 such rows, three runs handle 1000, 1000 and 500.
        var idps = await _appDbContext.ExternalIdentityProviders
            .Where(provider => !string.IsNullOrEmpty(provider.ClientSecret) &&
                               string.IsNullOrEmpty(provider.EncryptedClientSecret))
            .Take(1000)
            .ToListAsync();

        foreach (var externalIdentityProvider in idps)
        {
            // The secret is protected before ClientSecret is set to null, and the active key name
            // is stored next to the ciphertext so the row records which key was current when it
            // was written.
            externalIdentityProvider.EncryptedClientSecret = _dataProtector.Protect(externalIdentityProvider.ClientSecret);
            externalIdentityProvider.EncryptionKeyName = _databaseProtectionProvider.ActiveKeyName;
            externalIdentityProvider.ClientSecret = null;
        }
        // One save writes the whole batch; if it fails, none of the batch's changes is written and
        // the rows stay eligible for the next run.
        await _appDbContext.SaveChangesAsync();

        _logger.LogInformation("Finished encrypting {idps.Count} unencrypted ExternalIdentityProviders.", idps.Count.AsNotPii());
    }

    /// <summary>
    /// Will re-encrypt ExternalIdentityProviders using KMS-provided keys
    /// </summary>
    public async Task ReEncryptExternalIdentityProviders()
    {
        _logger.LogInformation("Start re-encrypting ExternalIdentityProviders onboarded to KMS");
        try
        {
            // Partitions are processed one after another; an exception for one partition ends the
            // loop, so the remaining partitions wait for the next run.
            foreach (var id in _kmsTestPartitions)
            {
                KmsDek key = await _kmsClient.GetDekByPartitionGlobalId(id);
                await _dbReEncryptionWorker.ReEncryptIdpWithKmsKey(id, key);
            }
        }
        catch (DbUpdateConcurrencyException)
        {
            _logger.LogWarning("DbUpdateConcurrencyException while re-encrypting ExternalIdentityProviders");
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to re-encrypt ExternalIdentityProviders with exception {ex}", ex.AsNotPii());
        }
    }

    /// <summary>
    /// Will set ClientSecret property/column to null in DB.
    /// </summary>
    public async Task ClearUnencryptedExternalIdentityProvidersColumn()
    {
        _logger.LogInformation("Start clearing unencrypted ExternalIdentityProviders ClientSecret");

        try
        {
            await ClearIdpUnencryptedColumn();
        }
        catch (DbUpdateConcurrencyException)
        {
            _logger.LogWarning("DbUpdateConcurrencyException while clearing unencrypted ExternalIdentityProviders ClientSecret");
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to clear unencrypted ExternalIdentityProviders ClientSecret with exception {ex}", ex.AsNotPii());
        }
    }

    /// <summary>
    /// Handles rows that hold both a plaintext and an encrypted secret with a key name; rows
    /// encrypted by EncryptIdp already had their plaintext nulled there, so they do not appear
    /// here.
    /// </summary>
    public virtual async Task ClearIdpUnencryptedColumn()                  
    {
        var idps = await _appDbContext.ExternalIdentityProviders
            .Where(provider => !string.IsNullOrEmpty(provider.ClientSecret) &&
                               !string.IsNullOrEmpty(provider.EncryptedClientSecret) &&
                               !string.IsNullOrEmpty(provider.EncryptionKeyName))
            .Take(1000).ToListAsync();


        foreach (var externalIdentityProvider in idps)
        {
            // We can set the secret unencrypted column to null now, as it is encrypted and stored in encrypted column.
            externalIdentityProvider.ClientSecret = null;
        }

        // An empty batch leaves nothing tracked as changed, so the save writes nothing.
        await _appDbContext.SaveChangesAsync();

        _logger.LogInformation("Finished clearing {idps.Count} unencrypted ExternalIdentityProviders ClientSecret.", idps.Count.AsNotPii());

    }

    /// <summary>
    /// The first re-encryption job that will be executed after the upgrade.
    /// It will determine which DB columns have unencrypted DirectoryConnection configurations and update them to encrypted, if any
    /// </summary>
    public async Task EncryptDirectoryConnections()
    {
        _logger.LogInformation("Start encrypting unencrypted DirectoryConnections");

        try
        {
            await EncryptDc();
        }
        catch (DbUpdateConcurrencyException)
        {
            _logger.LogWarning("DbUpdateConcurrencyException while encrypting unencrypted DirectoryConnections");
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to encrypt unencrypted DirectoryConnections with exception {ex}", ex.AsNotPii());
        }
    }
        
    public virtual async Task EncryptDc()                 
    {
        // Same selection as for providers: at most 1000 connections with a plaintext configuration
        // and no encrypted one.
        var connections = await _appDbContext.DirectoryConnections
            .Where(connection => string.IsNullOrEmpty(connection.EncryptedConfiguration) &&
                                 !string.IsNullOrEmpty(connection.Configuration))
            .Take(1000)
            .ToListAsync();

        foreach (var connection in connections)
        {
            // Protect reads Configuration before it is nulled on the next lines, and the key name
            // is recorded the same way as for providers.
            connection.EncryptedConfiguration = _dataProtector.Protect(connection.Configuration);
            connection.EncryptionKeyName = _databaseProtectionProvider.ActiveKeyName;
            connection.Configuration = null;
        }

        await _appDbContext.SaveChangesAsync();

        _logger.LogInformation("Finished encrypting {connections.Count} unencrypted DirectoryConnections.", connections.Count.AsNotPii());
    }

    /// <summary>
    /// Will re-encrypt DirectoryConnections using KMS-provided keys
    /// </summary>
    public async Task ReEncryptDirectoryConnections()
    {
        _logger.LogInformation("Start re-encrypting DirectoryConnections onboarded to KMS");
        try
        {
            // Same per-partition flow as the provider step, but through the worker's directory
            // connection method; one failure ends the loop for the remaining partitions.
            foreach (var id in _kmsTestPartitions)
            {
                KmsDek key = await _kmsClient.GetDekByPartitionGlobalId(id);
                await _dbReEncryptionWorker.ReEncryptDcWithKmsKey(id, key);
            }
        }
        catch (DbUpdateConcurrencyException)
        {
            _logger.LogWarning("DbUpdateConcurrencyException while re-encrypting DirectoryConnections");
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to re-encrypt DirectoryConnections with exception {ex}", ex.AsNotPii());
        }
    }

    /// <summary>
    /// Will set Configuration property/column to null in DB.
    /// </summary>
    public async Task ClearUnencryptDirectoryConnectionsColumn()
    {
        _logger.LogInformation("Start clearing unencrypted DirectoryConnections configuration");
        try
        {
            await ClearDcUnencryptedColumn();
        }
        catch (DbUpdateConcurrencyException)
        {
            _logger.LogWarning("DbUpdateConcurrencyException while clearing unencrypted DirectoryConnections configuration");
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to clear unencrypted DirectoryConnections with exception {ex}", ex.AsNotPii());
        }
    }

    public virtual async Task ClearDcUnencryptedColumn()          
    {
        // Only rows carrying ciphertext and a key name lose their plaintext configuration, so a
        // connection is never left without any stored configuration.
        var connections = await _appDbContext.DirectoryConnections
            .Where(connection => !string.IsNullOrEmpty(connection.Configuration) &&
                                 !string.IsNullOrEmpty(connection.EncryptedConfiguration) &&
                                 !string.IsNullOrEmpty(connection.EncryptionKeyName))
            .Take(1000).ToListAsync();


        foreach (var connection in connections)
        {
            // We can set the configuration unencrypted column to null now, as it is encrypted and stored in encrypted column.
            connection.Configuration = null;
        }
        // Saves the batch in one call; the count logged afterwards is the number of rows selected,
        // up to 1000.
        await _appDbContext.SaveChangesAsync();

        _logger.LogInformation("Finished clearing {connections.Count} unencrypted DirectoryConnections configuration.", connections.Count.AsNotPii());
    }
}
