/*
 * Shapes the response that lists a solution's resources with their overwrites, folders, install
 * folder and validation state, and derives each resource's validation error.
 */
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Localization;
using UiPath.ResourceBuilder.Models.FileDefinitions;

namespace UiPath.ResourceBuilder.Handlers.Overwrites;

public class SolutionOverwritesDto
{
    public required HashSet<ResourceOverwritesDto> Resources { get; set; }

    public InstallFolderDetails InstallFolderDetails { get; set; }
}

public class InstallFolderDetails
{
    public required string FullyQualifiedName { get; set; }

    public required string URL { get; set; }
}

public class ResourceOverwritesDto
{
    public string SolutionResourceKey { get; set; }

    public string Name { get; set; }

    public string Kind { get; set; }

    public string Type { get; set; }

    public HashSet<ResourceFolderDependency> Folders { get; set; }
    
    public Overwrite Overwrite { get; set; }
    
    public OverwriteValidationError ValidationError { get; set; }
    
    /// <summary>
    /// Gets or sets a value indicating whether the resource type supports debug provisioning without an overwrite.
    /// When false, overwrites for that resource is mandatory
    /// </summary>
    public bool SupportsDebugProvisioning { get; set; }

    /// <summary>
    /// A precomputed error for the resource's key wins and ends the method; otherwise a critical
    /// "overwrite required" error is set only when the type cannot be debug-provisioned and no
    /// overwrite exists, and ValidationError is left unchanged in every other case.
    /// </summary>
    public static void SetValidationError(Dictionary<string, OverwriteValidationError> overwritesValidationErrors, ResourceDefinition solutionResource, ResourceOverwritesDto resourceOverwriteDto)
    {
        // The lookup uses solutionResource.Key rather than the DTO's own SolutionResourceKey.
        if (overwritesValidationErrors.TryGetValue(solutionResource.Key, out var validationError))
        {
            resourceOverwriteDto.ValidationError = validationError;
            return;
        }
            
        if (!resourceOverwriteDto.SupportsDebugProvisioning && resourceOverwriteDto.Overwrite is null)
        {
            // The message comes from the localizable ResourceOverwriteRequired string, with the
            // resource name as its argument.
            resourceOverwriteDto.ValidationError = new OverwriteValidationError
            {
                Message = LocalizableMessage.CreateString(nameof(Resource.ResourceOverwriteRequired), solutionResource.Name),
                Severity = ValidationSeverity.Critical,
            };
        }
    }
}
