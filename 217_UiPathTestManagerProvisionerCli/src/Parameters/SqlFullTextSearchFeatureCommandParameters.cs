/*
 * Adds a feature action and an optional feature settings file path to the database parameters.
 * Validation first runs the base connection-source checks. It then rejects a feature settings path
 * whose parent directory does not exist when no app settings path is set, and it rejects giving
 * both paths together.
 */
using System.IO;
using System.IO.Abstractions;

namespace UiPath.TestManager.Provisioner.Cli.Parameters;

public class SqlFullTextSearchFeatureCommandParameters: DatabaseCommandParameters, IFeatureCommandParameters
{
    public FeatureAction Action { get; set; }
    public string FeatureSettingsPath { get; set; }

    public override void Validate(IFileSystem fileSystem)
    {
        base.Validate(fileSystem);
        
        if (string.IsNullOrWhiteSpace(AppSettingsPath) && !string.IsNullOrWhiteSpace(FeatureSettingsPath) && !fileSystem.Directory.Exists(Path.GetDirectoryName(fileSystem.Path.GetFullPath(FeatureSettingsPath))))
        {
            throw new ErrorCodeException(ErrorCodes.ARG_ERR_FEATURE_SETTINGS_PATH_NOT_FOUND);
        }

        if (!string.IsNullOrWhiteSpace(FeatureSettingsPath) && !string.IsNullOrWhiteSpace(AppSettingsPath))
        {
            throw new ErrorCodeException(ErrorCodes.ARG_ERR_FEATURE_SETTINGS_AND_APP_SETTINGS_FOUND);
        }
    }
}
