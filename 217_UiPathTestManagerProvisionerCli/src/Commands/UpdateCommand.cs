/*
 * Defines the "update" command, which requires an app settings path and accepts an optional
 * trust-server-certificate value. It asks IUpdateService to update to latest using that path and
 * connection-string parameters built from the flag, and failures come back as error-code results.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManager.Provisioner.Cli.Commands.Interfaces;
using UiPath.TestManager.Provisioner.Cli.Commands.Options;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.Parameters;
using UiPath.TestManager.Provisioner.Cli.Services.Interfaces;

namespace UiPath.TestManager.Provisioner.Cli.Commands;

public class UpdateCommand : ICommandProvider
{
    private readonly IUpdateService _updateService;

    public UpdateCommand(IUpdateService updateService)
    {
        _updateService = updateService;
    }

    public System.CommandLine.Command GetCommand()
    {
        return new System.CommandLine.Command("update")
            .WithAppSettingsPath(required: true)
            .WithTrustServerCertificate()
            .WithAsyncHandler<UpdateCommandParameters>(UpdateAsync);
    }

    private async Task<int> UpdateAsync(UpdateCommandParameters parameters)
    {
        try
        {
            // Building the parameters inside the try means a failure there is also turned into an
            // error code.
            var connectionStringParameters = CreateConnectionStringParameters(parameters);
            await _updateService.UpdateToLatest(parameters.AppSettingsPath, connectionStringParameters);
            return 0;
        }
        catch (ErrorCodeException ex)
        {
            return ex.WriteOutputAndReturn();
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Uncaught exception: {ex.Message}.");
            return new ErrorCodeException(ErrorCodes.ERR_UNCAUGHT).WriteOutputAndReturn();
        }
    }

    /// <summary>
    /// The flag arrives as a string and is applied only when it parses as a bool. For example,
    /// "true" or "False" set the property, while empty, whitespace or a value like "yes" leave it
    /// at the ConnectionStringParameters default.
    /// </summary>
    private ConnectionStringParameters CreateConnectionStringParameters(UpdateCommandParameters parameters) {
        var connectionStringParameters = new ConnectionStringParameters();

        if (!string.IsNullOrWhiteSpace(parameters.TrustServerCertificate)
            && bool.TryParse(parameters.TrustServerCertificate, out var trustServerCertificate))
        {
            connectionStringParameters.TrustServerCertificate = trustServerCertificate;
        }
        
        return connectionStringParameters;
    }
}
