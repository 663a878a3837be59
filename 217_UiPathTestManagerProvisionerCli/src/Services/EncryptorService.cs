/*
 * Switches an appsettings file and its companion protected file between plaintext and
 * machine-scoped DPAPI encryption. Both public methods follow the same path. They confirm the main
 * file exists, derive the protected file's path from it and load both files. Then they check the
 * current EncryptionType, hand both loaded objects to the encryption service, and write both files
 * back only after that step succeeds. Any exception from the encrypt or decrypt step is rewrapped
 * as an ErrorCodeException carrying the original as its inner exception, so callers see a single
 * exception type.
 */
using System;
using System.IO.Abstractions;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.Services.Interfaces;
using UiPath.TestManagementHub.Configuration;
using UiPath.TestManagementHub.Configuration.Configuration;
using UiPath.TestManagementHub.Configuration.Encryption;

namespace UiPath.TestManager.Provisioner.Cli.Services;

public class EncryptorService : IEncryptorService
{
    private readonly IFileSystem _fileSystem;
    private readonly IAppSettingsService _appSettingsService;
    private readonly IAppSettingsEncryptionService _appSettingsEncryptionService;
    private readonly IAppSettingsEncryptionFactory _appSettingsEncryptionFactory;

    public EncryptorService(IFileSystem fileSystem,
        IAppSettingsService appSettingsService,
        IAppSettingsEncryptionService appSettingsEncryptionService,
        IAppSettingsEncryptionFactory appSettingsEncryptionFactory)
    {
        _fileSystem = fileSystem;
        _appSettingsService = appSettingsService;
        _appSettingsEncryptionFactory = appSettingsEncryptionFactory;
        _appSettingsEncryptionService = appSettingsEncryptionService;
    }

    /// <summary>
    /// Encrypts appsettings values (and saves it to disk) based on the appsettings encryption service
    /// </summary>
    /// <exception cref="ErrorCodeException"></exception>
    public void EncryptAppSettings(string appSettingsPath)
    {
        // Only the main file's existence is checked; the protected path is derived and read
        // without a check of its own.
        if (!_fileSystem.File.Exists(appSettingsPath))
        {
            throw new ErrorCodeException(ErrorCodes.ARG_ERR_APP_SETTINGS_PATH_NOT_FOUND);
        }

        var appSettingsProtectedPath =
            _appSettingsService.GetAppSettingsProtectedPath(appSettingsPath);

        var appSettings = _appSettingsService.ReadAppSettingsFromFile<AppSettings>(appSettingsPath);
        var appSettingsProtected =
            _appSettingsService.ReadAppSettingsFromFile<AppSettingsProtected>(appSettingsProtectedPath);

        // Encryption starts only from Plaintext, and any other type, including DpapiMachine, is
        // rejected so values are not encrypted a second time.
        if (appSettings.EncryptionType != EncryptionType.Plaintext)
        {
            throw new ErrorCodeException(ErrorCodes.ENCRYPTOR_FILE_ALREADY_ENCRYPTED);
        }

        var appSettingsProtectedConfiguration =
            _appSettingsEncryptionService.ReadConfiguration(appSettingsPath, appSettingsProtectedPath);

        try
        {
            // The provider is always the DpapiMachine one, which matches the only type
            // DecryptAppSettings accepts. EncryptData receives both loaded objects, and whatever
            // it leaves in them is what gets written below.
            _appSettingsEncryptionService.EncryptData(appSettingsProtectedConfiguration, 
                appSettings, 
                appSettingsProtected,
                _appSettingsEncryptionFactory.GetProvider(EncryptionType.DpapiMachine, appSettingsProtectedConfiguration));
        }
        catch (Exception e)
        {
            throw new ErrorCodeException(ErrorCodes.ENCRYPTOR_ENCRYPT_EXCEPTION, e);
        }

        // Reached only when encryption did not throw, so a failed run leaves both files on disk as
        // they were.
        _appSettingsService.WriteAppSettingsToFile(appSettings, appSettingsPath);
        _appSettingsService.WriteAppSettingsToFile(appSettingsProtected, appSettingsProtectedPath);
    }

    /// <summary>
    /// Decrypts appsettings values (and saves it to disk) based on the appsettings encryption service
    /// </summary>
    /// <exception cref="ErrorCodeException"></exception>
    public void DecryptAppSettings(string appSettingsPath)
    {
        if (!_fileSystem.File.Exists(appSettingsPath))
        {
            throw new ErrorCodeException(ErrorCodes.ARG_ERR_APP_SETTINGS_PATH_NOT_FOUND);
        }

        var appSettingsProtectedPath =
            _appSettingsService.GetAppSettingsProtectedPath(appSettingsPath);

        var appSettings = _appSettingsService.ReadAppSettingsFromFile<AppSettings>(appSettingsPath);
        var appSettingsProtected =
            _appSettingsService.ReadAppSettingsFromFile<AppSettingsProtected>(appSettingsProtectedPath);

        // Only DpapiMachine is accepted, the sole provider EncryptAppSettings uses; plaintext or
        // any other type is refused.
        if (appSettings.EncryptionType != EncryptionType.DpapiMachine)
        {
            throw new ErrorCodeException(ErrorCodes.ENCRYPTOR_FILE_NOT_ENCRYPTED);
        }

        var appSettingsProtectedConfiguration =
            _appSettingsEncryptionService.ReadConfiguration(appSettingsPath, appSettingsProtectedPath);

        try
        {
            // Unlike the encrypt call, no provider is passed here.
            _appSettingsEncryptionService.DecryptData(appSettingsProtectedConfiguration, appSettings,
                appSettingsProtected);
        }
        catch (Exception e)
        {
            throw new ErrorCodeException(ErrorCodes.ENCRYPTOR_DECRYPT_EXCEPTION, e);
        }

        // Clearing ConfigEncryptionSettings after a successful decrypt drops the encryption
        // section from the main file before it is saved.
        appSettings.ConfigEncryptionSettings = null;

        _appSettingsService.WriteAppSettingsToFile(appSettings, appSettingsPath);
        _appSettingsService.WriteAppSettingsToFile(appSettingsProtected, appSettingsProtectedPath);
    }
}
