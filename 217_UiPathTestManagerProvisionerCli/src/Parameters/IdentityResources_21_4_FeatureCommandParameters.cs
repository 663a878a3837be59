/*
 * Parameters for switching the identity resources feature. Validate checks nothing unless Action
 * is Enable. For Enable it only requires that a given AppSettingsPath points to an existing file,
 * so an empty path passes.
 */
using System.IO.Abstractions;

namespace UiPath.TestManager.Provisioner.Cli.Parameters;

public class IdentityResources_21_4_FeatureCommandParameters: IFeatureCommandParameters
{
    public string AppSettingsPath { get; set; }
    public string IdentityInstallationToken { get; set; }
    public FeatureAction Action { get; set; }

    public void Validate(IFileSystem fileSystem)
    {
        if (Action != FeatureAction.Enable)
        {
            return;
        }
        
        if (!string.IsNullOrEmpty(AppSettingsPath) && !fileSystem.File.Exists(AppSettingsPath))
        {
            throw new ErrorCodeException(ErrorCodes.ARG_ERR_APP_SETTINGS_PATH_NOT_FOUND);
        }
    }
}
