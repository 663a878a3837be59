/*
 * Runs once when the host starts and re-protects the stored passwords of Jira connections returned
 * as still using default encryption. It loads the whole list once. For each connection, it
 * unprotects the password with the legacy API and purpose string, protects it again with the
 * current protection, and saves it with EncryptionType.Key. A failure on one connection is logged
 * and the loop moves on. Cancellation is checked between connections, and when the loop ends
 * ExecuteAsync returns and the service does no further work.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Enums;

namespace UiPath.TestManagementHub.Jira.Connector.Services.Impl;

public class MigrationBackgroundService : BackgroundService
{
    private readonly ILogger<MigrationBackgroundService> _logger;
    private readonly IJiraConnectionService _jiraConnectionService;
    private readonly IDataProtectionService _dataProtectionService;

    public MigrationBackgroundService(ILogger<MigrationBackgroundService> logger,
        IJiraConnectionService jiraConnectionService, IDataProtectionService dataProtectionService)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _jiraConnectionService = jiraConnectionService ?? throw new ArgumentNullException(nameof(jiraConnectionService));
        _dataProtectionService = dataProtectionService ?? throw new ArgumentNullException(nameof(dataProtectionService));
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.LogInformation("Jira MigrationHostedService is starting.");
        await MigrateEncryptionData(stoppingToken);
        _logger.LogInformation("Jira MigrationHostedService is finishing.");
    }

    /// <summary>
    /// Only adds a debug log; the base call signals stoppingToken and waits for ExecuteAsync.
    /// </summary>
    public override async Task StopAsync(CancellationToken cancellationToken)
    {
        _logger.LogDebug("Jira MigrationHostedService is stopping.");
        await base.StopAsync(cancellationToken);
    }

    private async Task MigrateEncryptionData(CancellationToken stoppingToken)
    {
        // Fetched once up front, so connections added while the loop runs are not picked up until
        // the next start.
        IEnumerable<JiraConnectionDto> entitiesToUpdate =
            await _jiraConnectionService.GetAllConfigurationsWithDefaultEncryptionAsync();

        foreach (JiraConnectionDto entityToUpdate in entitiesToUpdate)
        {
            // Checked only before each connection, so an update already in progress is allowed to
            // finish.
            if (stoppingToken.IsCancellationRequested)
            {
                break;
            }

            try
            {
                // The purpose string must match the one the old password was protected with,
                // otherwise unprotecting throws and this connection is logged and left unchanged.
                var decryptedPassword =
                    await _dataProtectionService.UnprotectLegacyAsync("jira protection purpose",
                        entityToUpdate.Password, true);
                var encryptedPassword = await _dataProtectionService.ProtectAsync(decryptedPassword);

                // The new password and the Key encryption type are written together in one update
                // call.
                var updatePassword = new UpdatePassword
                {
                    Id = entityToUpdate.Id, Password = encryptedPassword, EncryptionType = EncryptionType.Key
                };
                await _jiraConnectionService.UpdatePasswordAsync(updatePassword);
            }
            catch (Exception exc)
            {
                // The connection keeps its old password and encryption type.
                _logger.LogError(exc, $"Cannot update protected data for Jira connection with id: {entityToUpdate.Id}");
            }
        }
    }
}
