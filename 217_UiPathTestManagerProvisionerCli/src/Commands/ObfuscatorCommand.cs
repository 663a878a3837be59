using System;
using System.CommandLine;
using System.IO.Abstractions;
using UiPath.TestManagementHub.Common.Extensions.Obfuscator;
using UiPath.TestManager.Provisioner.Cli.Commands.Interfaces;
using UiPath.TestManager.Provisioner.Cli.Commands.Options;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.Parameters;
using UiPath.TestManager.Provisioner.Cli.Services.Interfaces;

namespace UiPath.TestManager.Provisioner.Cli.Commands;

public class ObfuscatorCommand : ICommandProvider
{
    private const string DeprecationMessage = "This command is deprecated! Please check the documentation on https://docs.product.example to find out how to protect the data.";

    private readonly IFileSystem _fileSystem;
    private readonly IAppSettingsService _appSettingsService;
    private readonly IAppSettingsEncryptionService _appSettingsEncryptionService;
    /// <summary>
    /// Provider handed to EncryptData when a file is converted; the decrypt path does not take it.
    /// </summary>
    private readonly UiPath.TestManagementHub.Configuration.Encryption.SelfEncryptionProvider _selfEncryptionProvider;
    private readonly SimpleObfuscatorService _simpleObfuscationService;

    public ObfuscatorCommand(
        IFileSystem fileSystem,
        IAppSettingsService appSettingsService,
        IAppSettingsEncryptionService appSettingsEncryptionService,
        UiPath.TestManagementHub.Configuration.Encryption.SelfEncryptionProvider selfEncryptionProvider,
        SimpleObfuscatorService simpleObfuscationService)
    {
        _fileSystem = fileSystem;
        _appSettingsService = appSettingsService;
        _appSettingsEncryptionService = appSettingsEncryptionService;
        _selfEncryptionProvider = selfEncryptionProvider;
        _simpleObfuscationService = simpleObfuscationService;
    }

    public System.CommandLine.Command GetCommand()
    {
        // Both "text" subcommands share this instance, and both "appsettings" subcommands share
        // the path argument below; each requires exactly one value.
        var valueToProcessArgument = new Argument<string>("value")
        {
            Description = "Value to obfuscate/deobfuscate",
            Arity = ArgumentArity.ExactlyOne
        };

        var appSettingsPathArgument = new Argument<string>("appSettingsPath")
        {
            Description = "The absolute path to the app settings configuration file.",
            Arity = ArgumentArity.ExactlyOne
        };

        var command =
            new System.CommandLine.Command("obfuscator")
                .WithCommand(new System.CommandLine.Command("obfuscate")
                                 .WithCommand(new System.CommandLine.Command("text")
                                                  .WithArgument(valueToProcessArgument)
                                                  .WithHandler<ObfuscatorValueCommandParameters>(Obfuscate))
                                 .WithCommand(new System.CommandLine.Command("appsettings")
                                                  .WithArgument(appSettingsPathArgument)
                                                  .WithHandler<ObfuscatorAppSettingsCommandParameters>(ObfuscateAppSetting)))
                .WithCommand(new System.CommandLine.Command("deobfuscate")
                                 .WithCommand(new System.CommandLine.Command("text")
                                                  .WithArgument(valueToProcessArgument)
                                                  .WithHandler<ObfuscatorValueCommandParameters>(Deobfuscate))
                                 .WithCommand(new System.CommandLine.Command("appsettings")
                                                  .WithArgument(appSettingsPathArgument)
                                                  .WithHandler<ObfuscatorAppSettingsCommandParameters>(DeobfuscateAppSetting)));

        return command;
    }

    /// <summary>
    /// Prints the notice, then the service's output for the value. It always returns 0, and with no
    /// try block any exception from the service propagates out of this handler.
    /// </summary>
    private int Obfuscate(ObfuscatorValueCommandParameters parameters)
    {
        Console.WriteLine(DeprecationMessage);
        Console.WriteLine(_simpleObfuscationService.Obfuscate(parameters.Value));
        return 0;
    }

    private int Deobfuscate(ObfuscatorValueCommandParameters parameters)
    {
        Console.WriteLine(DeprecationMessage);
        Console.WriteLine(_simpleObfuscationService.Deobfuscate(parameters.Value));
        return 0;
    }

    private int ObfuscateAppSetting(ObfuscatorAppSettingsCommandParameters parameters)
    {
        try
        {
            Console.WriteLine(DeprecationMessage);

            // The existence check comes first, so a missing path is reported with its own error
            // code before any file is read.
            if (!_fileSystem.File.Exists(parameters.AppSettingsPath))
            {
                throw new ErrorCodeException(ErrorCodes.ARG_ERR_APP_SETTINGS_PATH_NOT_FOUND);
            }

            // The protected file's location is derived from the main settings path; both files are
            // read here and rewritten together later.
            var appSettingsProtectedPath = _appSettingsService.GetAppSettingsProtectedPath(parameters.AppSettingsPath);
            var appSettings = _appSettingsService.ReadAppSettingsFromFile<AppSettings>(parameters.AppSettingsPath);
            var appSettingsProtected = _appSettingsService.ReadAppSettingsFromFile<AppSettingsProtected>(appSettingsProtectedPath);

            // Only files whose EncryptionType is None can be converted. Any other type, including
            // SelfEncrypted, is rejected before anything is written, which leaves both files
            // unchanged.
            if (appSettings.EncryptionType != UiPath.TestManagementHub.Configuration.Configuration.EncryptionType.None)
            {
                throw new ErrorCodeException(ErrorCodes.ENCRYPTOR_FILE_ALREADY_ENCRYPTED);
            }

            // Configuration is read from both paths, then EncryptData works on the loaded
            // appSettings and appSettingsProtected objects together with the self-encryption
            // provider.
            var configuration = _appSettingsEncryptionService.ReadConfiguration(parameters.AppSettingsPath, appSettingsProtectedPath);
            _appSettingsEncryptionService.EncryptData(configuration, appSettings, appSettingsProtected, _selfEncryptionProvider);

            // Both objects are written back over the files they came from, main file first, so
            // whatever EncryptData changed in them is persisted.
            _appSettingsService.WriteAppSettingsToFile(appSettings, parameters.AppSettingsPath);
            _appSettingsService.WriteAppSettingsToFile(appSettingsProtected, appSettingsProtectedPath);
        }
        catch (ErrorCodeException ex)
        {
            // ErrorCodeException carries its own code. Any other exception has its message printed
            // and is reported as ERR_UNCAUGHT.
            return ex.WriteOutputAndReturn();
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Uncaught exception: {ex.Message}.");
            return new ErrorCodeException(ErrorCodes.ERR_UNCAUGHT).WriteOutputAndReturn();
        }

        // Reached only when the whole try block completed without an exception.
        return 0;
    }

    private int DeobfuscateAppSetting(ObfuscatorAppSettingsCommandParameters parameters)
    {
        try
        {
            if (!_fileSystem.File.Exists(parameters.AppSettingsPath))
            {
                throw new ErrorCodeException(ErrorCodes.ARG_ERR_APP_SETTINGS_PATH_NOT_FOUND);
            }

            var appSettingsProtectedPath = _appSettingsService.GetAppSettingsProtectedPath(parameters.AppSettingsPath);
            var appSettings = _appSettingsService.ReadAppSettingsFromFile<AppSettings>(parameters.AppSettingsPath);
            var appSettingsProtected = _appSettingsService.ReadAppSettingsFromFile<AppSettingsProtected>(appSettingsProtectedPath);

            // Only SelfEncrypted files are accepted; None and any other encryption type both
            // produce ENCRYPTOR_FILE_NOT_ENCRYPTED.
            if (appSettings.EncryptionType != UiPath.TestManagementHub.Configuration.Configuration.EncryptionType.SelfEncrypted)
            {
                throw new ErrorCodeException(ErrorCodes.ENCRYPTOR_FILE_NOT_ENCRYPTED);
            }

            var configuration = _appSettingsEncryptionService.ReadConfiguration(parameters.AppSettingsPath, appSettingsProtectedPath);
            _appSettingsEncryptionService.DecryptData(configuration, appSettings, appSettingsProtected);

            _appSettingsService.WriteAppSettingsToFile(appSettings, parameters.AppSettingsPath);
            _appSettingsService.WriteAppSettingsToFile(appSettingsProtected, appSettingsProtectedPath);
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

        return 0;
    }
}
