/*
 * Adds a bucket source to the database parameters and validates it the same way as the connection
 * string: exactly one of BucketFile, Bucket or AppSettingsPath, with any file path checked for
 * existence. The base checks run first, so connection-string errors are reported before bucket
 * errors.
 */
using System.IO.Abstractions;

namespace UiPath.TestManager.Provisioner.Cli.Parameters;

public class UpdateStorageLocationCommandParameters : DatabaseCommandParameters
{
    public string Bucket { get; set; }
    public string BucketFile { get; set; }
    public bool ForceApply { get; set; }
    
    public override void Validate(IFileSystem fileSystem)
    {
        base.Validate(fileSystem);

        // AppSettingsPath counts toward both sources. With no connection string and no bucket
        // given, one app settings path satisfies both checks, but a BucketFile combined with it
        // throws.
        if (string.IsNullOrEmpty(BucketFile))
        {
            if (string.IsNullOrEmpty(Bucket) && string.IsNullOrEmpty(AppSettingsPath))
            {
                throw new ErrorCodeException(ErrorCodes.ARG_ERR_APP_SETTINGS_OR_BUCKET_NAME_NOT_FOUND);
            }

            if (!string.IsNullOrEmpty(Bucket) && !string.IsNullOrEmpty(AppSettingsPath))
            {
                throw new ErrorCodeException(ErrorCodes.ARG_ERR_APP_SETTINGS_AND_BUCKET_NAME_FOUND);
            }
            
            if (!string.IsNullOrEmpty(AppSettingsPath) && !fileSystem.File.Exists(AppSettingsPath))
            {
                throw new ErrorCodeException(ErrorCodes.ARG_ERR_APP_SETTINGS_PATH_NOT_FOUND);
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(Bucket) || !string.IsNullOrEmpty(AppSettingsPath))
            {
                throw new ErrorCodeException(ErrorCodes.ARG_ERR_BUCKET_AND_FILE_AND_APP_SETTINGS_FOUND);
            }
            
            if (!fileSystem.File.Exists(BucketFile))
            {
                throw new ErrorCodeException(ErrorCodes.ARG_ERR_BUCKET_NAME_FILE_PATH_NOT_FOUND);
            }
        }
    }
}
