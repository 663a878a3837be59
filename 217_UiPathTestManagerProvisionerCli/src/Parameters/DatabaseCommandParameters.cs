/*
 * Validates the ways a database command can get its connection string. Exactly one of
 * ConnectionStringFile, ConnectionString or AppSettingsPath must be given, and any file path given
 * must exist. Validate is virtual so derived parameter sets can run these checks first and then
 * add their own.
 */
using System.IO.Abstractions;

namespace UiPath.TestManager.Provisioner.Cli.Parameters;

public class DatabaseCommandParameters : RootCommandParameters
{
    public string AppSettingsPath { get; set; }
    public string ConnectionString { get; set; }
    public string ConnectionStringFile { get; set; }
        
    public virtual void Validate(IFileSystem fileSystem)
    {
        // Example without a file: ConnectionString and AppSettingsPath both set throws the "found"
        // error, and neither set throws the "not found" error.
        if (string.IsNullOrEmpty(ConnectionStringFile))
        {
            if (string.IsNullOrEmpty(ConnectionString) && string.IsNullOrEmpty(AppSettingsPath))
            {
                throw new ErrorCodeException(ErrorCodes.ARG_ERR_APP_SETTINGS_OR_CONN_STRING_NOT_FOUND);
            }

            if (!string.IsNullOrEmpty(ConnectionString) && !string.IsNullOrEmpty(AppSettingsPath))
            {
                throw new ErrorCodeException(ErrorCodes.ARG_ERR_APP_SETTINGS_AND_CONN_STRING_FOUND);
            }
            
            if (!string.IsNullOrEmpty(AppSettingsPath) && !fileSystem.File.Exists(AppSettingsPath))
            {
                throw new ErrorCodeException(ErrorCodes.ARG_ERR_APP_SETTINGS_PATH_NOT_FOUND);
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(ConnectionString) || !string.IsNullOrEmpty(AppSettingsPath))
            {
                throw new ErrorCodeException(ErrorCodes.ARG_ERR_CONN_STR_AND_FILE_AND_APP_SETTINGS_FOUND);
            }
            
            // Existence is checked only after the exclusivity check, so a file combined with
            // another source reports the conflict rather than a missing file.
            if (!fileSystem.File.Exists(ConnectionStringFile))
            {
                throw new ErrorCodeException(ErrorCodes.ARG_ERR_CONN_STR_FILE_PATH_NOT_FOUND);
            }
        }
    }
}
