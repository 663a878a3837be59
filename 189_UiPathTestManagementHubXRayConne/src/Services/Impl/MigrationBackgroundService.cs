/*
 * Re-encrypts stored XRay connection passwords in one pass when the host starts, then lets the
 * background service end. ExecuteAsync runs the pass once rather than in a loop. The pass asks the
 * connection service for the configurations it reports as using default encryption. For each one
 * it unprotects the password with the legacy routine under a fixed purpose string, protects it
 * again with the current key, and writes it back through an UpdatePassword command tagged
 * EncryptionType.Key. A failure on one connection is logged and the loop moves on.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Enums;

namespace UiPath.TestManagementHub.XRay.Connector.Services.Impl;

/// <summary>
/// When ExecuteAsync returns, this hosted service is finished, but the host keeps running; nothing
/// here schedules a second migration pass.
/// </summary>
public class MigrationBackgroundService : BackgroundService
{
    private readonly ILogger<MigrationBackgroundService> _logger;
    private readonly IXRayConnectionService _xRayConnectionService;
    private readonly IDataProtectionService _dataProtectionService;


    public MigrationBackgroundService(
        ILogger<MigrationBackgroundService> logger,
        IXRayConnectionService xRayConnectionService,
        IDataProtectionService dataProtectionService)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _xRayConnectionService = xRayConnectionService ?? throw new ArgumentNullException(nameof(xRayConnectionService));
        _dataProtectionService = dataProtectionService ?? throw new ArgumentNullException(nameof(dataProtectionService));
    }

    /// <inheritdoc />
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.LogInformation("XRay MigrationHostedService is starting.");
        await MigrateEncryptionData(stoppingToken);
        _logger.LogInformation("XRay MigrationHostedService is finishing.");
    }

    /// <inheritdoc />
    public override async Task StopAsync(CancellationToken cancellationToken)
    {
        _logger.LogDebug("XRay MigrationHostedService is stopping.");
        await base.StopAsync(cancellationToken);
    }
      
    private async Task MigrateEncryptionData(CancellationToken stoppingToken)
    {
        //get all connections encrypted with legacy key
        var entitiesToUpdate = await _xRayConnectionService.GetAllConfigurationsWithDefaultEncryptionAsync();

        foreach (var entityToUpdate in entitiesToUpdate)
        {
            // Cancellation is checked only between connections. A stop request lets the current
            // connection's update finish, and the remaining connections are not updated in this
            // pass.
            if (stoppingToken.IsCancellationRequested) break;

            try
            {
                //decrypt with legacy and encrypt with new key
                string decryptedPassword = await _dataProtectionService.UnprotectLegacyAsync("xray protection purpose", entityToUpdate.Password, true);  
                // The plaintext password exists only in this local and is passed straight to the
                // current protection call.
                var encryptedPassword = await _dataProtectionService.ProtectAsync(decryptedPassword);
                var updatePassword = new UpdatePassword()
                {
                    Id = entityToUpdate.Id,
                    Password = encryptedPassword,
                    EncryptionType = EncryptionType.Key
                };
                //update connection with the new encrypted data
                await _xRayConnectionService.UpdatePasswordAsync(updatePassword);
            }
            catch (Exception exc)
            {
                // Any exception is only logged with the connection id, including one from the
                // decrypt, encrypt or update step. That connection keeps its previous stored
                // value, and the rest are still processed.
                _logger.LogError(exc, $"Cannot update protected data for XRay connection with id: {entityToUpdate.Id}");
            }

        }
    }

}
