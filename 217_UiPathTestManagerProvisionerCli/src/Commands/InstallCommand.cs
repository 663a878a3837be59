/*
 * Defines the "install" command, which requires an app settings path and takes identity,
 * orchestrator and test manager URLs plus an identity installation token. Its handler copies these
 * into a ConfigurationData object, passes that with the settings path to IInstallService.Install,
 * and maps failures to error-code results.
 */
using System;
using System.CommandLine;
using System.Threading.Tasks;
using UiPath.TestManager.Provisioner.Cli.Commands.Interfaces;
using UiPath.TestManager.Provisioner.Cli.Commands.Options;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.Parameters;
using UiPath.TestManager.Provisioner.Cli.Services.Interfaces;

namespace UiPath.TestManager.Provisioner.Cli.Commands;

public class InstallCommand : ICommandProvider
{
    private readonly IInstallService _installService;

    public InstallCommand(IInstallService installService)
    {
        _installService = installService;
    }

    public System.CommandLine.Command GetCommand()
    {
        var command = new System.CommandLine.Command("install")
            .WithAppSettingsPath(required: true)
            .WithIdentityUrl()
            .WithIdentityInstallationToken()
            .WithOrchestratorUrl()
            .WithTestManagerUrl()
            .WithAsyncHandler<IdentityCommandParameters>(ConfigureAndProvisionAsync);

        return command;
    }

    private async Task<int> ConfigureAndProvisionAsync(IdentityCommandParameters parameters)
    {
        // The settings path is not part of ConfigurationData; it goes to Install as a separate
        // argument.
        var configuration = new ConfigurationData
        {
            IdentityInstallationToken = parameters.IdentityInstallationToken,
            IdentityUrl = parameters.IdentityUrl,
            OrchestratorUrl = parameters.OrchestratorUrl,
            TestManagerUrl = parameters.TestManagerUrl
        };

        try
        {
            await _installService.Install(configuration, parameters.AppSettingsPath);
            // Zero is returned only when Install completes without throwing.
            return 0;
        }
        catch (ErrorCodeException ex)
        {
            return ex.WriteOutputAndReturn();
        }
        catch (UnauthorizedAccessException)
        {
            // Any UnauthorizedAccessException from Install, whatever raised it, is reported as
            // IDENTITY_ERROR_UNAUTHORIZED rather than the generic code, so this catch must stay
            // ahead of the Exception catch.
            return new ErrorCodeException(ErrorCodes.IDENTITY_ERROR_UNAUTHORIZED).WriteOutputAndReturn();
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Uncaught exception: {ex.Message}.");
            return new ErrorCodeException(ErrorCodes.ERR_UNCAUGHT).WriteOutputAndReturn();
        }
    }
}
