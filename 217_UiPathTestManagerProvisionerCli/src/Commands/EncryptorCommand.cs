/*
 * Exposes an "encryptor" command whose "encrypt" and "decrypt" subcommands each take one
 * app-settings path and pass it to the encryptor service. Both handlers follow the same exit-code
 * rule: 0 on success, the code of an ErrorCodeException, or ERR_UNCAUGHT after printing the
 * message of any other exception.
 */
using System;
using System.CommandLine;
using UiPath.TestManager.Provisioner.Cli.Commands.Interfaces;
using UiPath.TestManager.Provisioner.Cli.Commands.Options;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.Parameters;
using UiPath.TestManager.Provisioner.Cli.Services.Interfaces;

namespace UiPath.TestManager.Provisioner.Cli.Commands;

public class EncryptorCommand : ICommandProvider
{
    private readonly IEncryptorService _encryptorService;

    public EncryptorCommand(IEncryptorService encryptorService)
    {
        _encryptorService = encryptorService;
    }

    public Command GetCommand()
    {
        // One Argument instance is attached to both subcommands. ExactlyOne makes the parser
        // reject a call with no path or with more than one, before either handler runs.
        var appSettingsPathArgument = new Argument<string>("appSettingsPath")
        {
            Description = "The absolute path to the app settings configuration file.",
            Arity = ArgumentArity.ExactlyOne
        };
        
        return new Command("encryptor")
            .WithCommand(new Command("encrypt")
                .WithArgument(appSettingsPathArgument)
                .WithHandler<EncryptorCommandParameters>(EncryptAppSetting))
            .WithCommand(new Command("decrypt")
                .WithArgument(appSettingsPathArgument)
                .WithHandler<EncryptorCommandParameters>(DecryptAppSetting));
    }

    private int EncryptAppSetting(EncryptorCommandParameters parameters)
    {
        try
        {
            // No Validate call comes before this, unlike in the database handlers. Any error about
            // the path can only come from the service, and it is mapped through the catches below.
            _encryptorService.EncryptAppSettings(parameters.AppSettingsPath);
        }
        catch (ErrorCodeException error)
        {
            return error.WriteOutputAndReturn();
        }
        catch (Exception exception)
        {
            Console.WriteLine($"Uncaught exception: {exception.Message}.");
            return new ErrorCodeException(ErrorCodes.ERR_UNCAUGHT).WriteOutputAndReturn();
        }

        return 0;
    }

    private int DecryptAppSetting(EncryptorCommandParameters parameters)
    {
        try
        {
            _encryptorService.DecryptAppSettings(parameters.AppSettingsPath);
        }
        catch (ErrorCodeException error)
        {
            return error.WriteOutputAndReturn();
        }
        catch (Exception exception)
        {
            Console.WriteLine($"Uncaught exception: {exception.Message}.");
            return new ErrorCodeException(ErrorCodes.ERR_UNCAUGHT).WriteOutputAndReturn();
        }

        return 0;
    }
}
