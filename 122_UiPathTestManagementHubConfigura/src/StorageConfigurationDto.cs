/*
 * Holds one upload size limit, keyed in JSON by its C# name.
 */
using JetBrains.Annotations;

namespace UiPath.TestManagementHub.Configuration.Abstractions.DTOs;

public class StorageConfigurationDto
{
    [UsedImplicitly]
    public virtual int UploadSizeLimit { get; set; }
}
