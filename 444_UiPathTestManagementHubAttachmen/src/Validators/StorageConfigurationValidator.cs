/*
 * Validates the storage configuration in stages: the location is always checked, external-storage
 * rules run only when the external flag is set, and Ceph rules run whenever Ceph is the provider,
 * whatever that flag says. Each provider's nested settings object must be non-null before its
 * fields are checked. For file-system storage, the location must also resolve to an existing
 * directory that the process can write to.
 */
using FluentValidation;
using System.Runtime.CompilerServices;
using System.IO;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.Attachment.Validators;

public class StorageConfigurationValidator : ConfigurationValidator<StorageConfiguration>
{
    public StorageConfigurationValidator()
    {
        // With Stop, each rule chain ends at its first failure. So a missing directory reports
        // only that error, and the write probe on the same chain is not attempted.
        CascadeMode = CascadeMode.Stop;

        ValidateStorageConfiguration();
        // Ceph is checked separately from the external flag, so a Ceph provider is validated even
        // when IsExternalStorage is false.
        When(storageConfiguration => storageConfiguration.IsExternalStorage, ValidateExternalStorageConfiguration);
        When(storageConfiguration => storageConfiguration.Provider == StorageProvider.CephS3, ValidateCephStorageConfiguration);
    }

    /// <summary>
    /// Picks the provider-specific rules. A provider other than AmazonS3 or AzureStorage adds no
    /// further checks here.
    /// </summary>
    private void ValidateExternalStorageConfiguration()
    {
        When(storageConfiguration => storageConfiguration.Provider == StorageProvider.AmazonS3, ValidateS3ExternalStorageConfiguration);
        When(storageConfiguration => storageConfiguration.Provider == StorageProvider.AzureStorage, ValidateAzureExternalStorageConfiguration);
    }

    private void ValidateAzureExternalStorageConfiguration()
    {
        RuleFor(x => x.AzureExternalStorageSettings)
            .NotNull()
            .WithMessage("Storage: Azure external storage settings must not be null")
            .DependentRules(() =>
            {
                RuleFor(x => x.AzureExternalStorageSettings.EndpointSuffix)
                    .NotEmpty()
                    .WithMessage("Storage: Azure external storage Endpoint suffix must not be empty");
                RuleFor(x => x.AzureExternalStorageSettings.AccountName)
                    .NotEmpty()
                    .WithMessage("Storage: Azure external storage account name must not be empty");
            });
    }

    private void ValidateS3ExternalStorageConfiguration()
    {
        RuleFor(x => x.S3ExternalStorageSettings)
            .NotNull()
            .WithMessage("Storage: S3 external storage settings must not be null")
            .DependentRules(() =>
            {
                // With an instance profile only Region is required. Otherwise Host, Port and both
                // keys are required instead.
                When(x => x.S3ExternalStorageSettings.UseInstanceProfile, () =>
                {
                    RuleFor(x => x.S3ExternalStorageSettings.Region)
                        .NotEmpty()
                        .WithMessage("Storage: S3 external storage region must not be empty");
                });

                When(x => !x.S3ExternalStorageSettings.UseInstanceProfile, () => 
                {
                    RuleFor(x => x.S3ExternalStorageSettings.Host)
                        .NotEmpty()
                        .WithMessage("Storage: S3 external storage Host must not be empty");
                    // NotEmpty also rejects the default value of the property's type, so a numeric
                    // port of 0 would fail.
                    RuleFor(x => x.S3ExternalStorageSettings.Port)
                        .NotEmpty()
                        .WithMessage("Storage: S3 external storage Host port key must not be empty");
                    RuleFor(x => x.S3ExternalStorageSettings.AccessKey)
                        .NotEmpty()
                        .WithMessage("Storage: S3 external storage access key must not be empty");
                    RuleFor(x => x.S3ExternalStorageSettings.SecretKey)
                        .NotEmpty()
                        .WithMessage("Storage: S3 external storage secret key must not be empty");
                });
            });
    }

    private void ValidateCephStorageConfiguration()
    {
        RuleFor(x => x.CephS3StorageSettings)
        .NotNull()
        .WithMessage("Storage: Ceph storage settings must not be empty")
        .DependentRules(() =>
        {
            RuleFor(x => x.CephS3StorageSettings.AccessKey)
                .NotEmpty()
                .WithMessage("Storage: Ceph Access key must not be empty");
            RuleFor(x => x.CephS3StorageSettings.SecretKey)
                .NotEmpty()
                .WithMessage("Storage: Ceph Secret key must not be empty");
            RuleFor(x => x.CephS3StorageSettings.Host)
                .NotEmpty()
                .WithMessage("Storage: Ceph Host must not be empty");
            RuleFor(x => x.CephS3StorageSettings.Port)
                .NotEmpty()
                .WithMessage("Storage: Ceph Host port key must not be empty");
        });
    }

    private void ValidateStorageConfiguration()
    {
        // The file-system checks sit inside DependentRules, so Path.GetFullPath is never called on
        // an empty location.
        RuleFor(storageConfiguration => storageConfiguration.Location)
            .NotEmpty()
            .WithMessage("Storage:Location must not be empty.")
            .DependentRules(() =>
            {
                When(storageConfiguration => storageConfiguration.Provider == StorageProvider.FileSystem, () =>
                {
                    // A relative location resolves against the current working directory:
                    // "attachments" with a working directory of /app becomes /app/attachments.
                    RuleFor(storageConfiguration => Path.GetFullPath(storageConfiguration.Location))
                        .Must(Directory.Exists)
                        .WithMessage("Storage:Location must be a valid and existing directory.")
                        .Must(location =>
                        {
                            try
                            {
                                // A random file name avoids clashing with existing files.
                                // DeleteOnClose removes the probe file as soon as it is disposed,
                                // so no file is left behind.
                                var path = Path.Combine(location, Path.GetRandomFileName());
                                using (File.Create(path, 1, FileOptions.DeleteOnClose))
                                    return true;
                            }
                            catch
                            {
                                // Any exception, such as a permissions or IO error, counts as not
                                // writeable rather than escaping validation.
                                return false;
                            }
                        })
                        .WithMessage("Storage:Location must be writeable.");
                });
            });
    }
}
