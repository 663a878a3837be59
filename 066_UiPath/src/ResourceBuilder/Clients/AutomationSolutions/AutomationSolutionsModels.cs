using System.Text.Json.Serialization;

namespace UiPath.ResourceBuilder.Clients.AutomationSolutions
{
    // Bodies of the solutions service that the client contract names. Those whose members the
    // code reads carry them; the others keep every member they receive in AdditionalProperties.
    // Enums that no code names a member of are declared without members.

    public class ResourceOverwrite : JsonModelBase
    {
        [JsonPropertyName("solutionResourceKey")]
        public string SolutionResourceKey { get; set; }

        [JsonPropertyName("reprovisioningIndex")]
        public long ReprovisioningIndex { get; set; }

        [JsonPropertyName("overwrite")]
        public Overwrite Overwrite { get; set; }
    }

    public class Overwrite : JsonModelBase
    {
        [JsonPropertyName("resourceKey")]
        public string ResourceKey { get; set; }

        [JsonPropertyName("resourceName")]
        public string ResourceName { get; set; }

        [JsonPropertyName("type")]
        public OverwriteType Type { get; set; }

        [JsonPropertyName("folderKey")]
        public Guid? FolderKey { get; set; }

        [JsonPropertyName("folderFullyQualifiedName")]
        public string FolderFullyQualifiedName { get; set; }

        [JsonPropertyName("folderPath")]
        public string FolderPath { get; set; }
    }

    /// <summary>
    /// Same names as the internal overwrite type; the mapper converts between them by name.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum OverwriteType
    {
        Install,
        Reference,
        ExistingFolder
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum ResourceOverwriteType
    {
        Install,
        Reference
    }

    public class DebugResourceOverwrite : JsonModelBase
    {
        [JsonPropertyName("solutionResourceKey")]
        public string SolutionResourceKey { get; set; }

        [JsonPropertyName("reprovisioningIndex")]
        public long ReprovisioningIndex { get; set; }

        [JsonPropertyName("resourceKey")]
        public string ResourceKey { get; set; }

        [JsonPropertyName("resourceName")]
        public string ResourceName { get; set; }

        [JsonPropertyName("type")]
        public ResourceOverwriteType Type { get; set; }

        [JsonPropertyName("folderKey")]
        public Guid? FolderKey { get; set; }

        [JsonPropertyName("folderFullyQualifiedName")]
        public string FolderFullyQualifiedName { get; set; }

        [JsonPropertyName("folderPath")]
        public string FolderPath { get; set; }
    }

    public class DebugOverwritesResult : JsonModelBase
    {
        [JsonPropertyName("resources")]
        public IReadOnlyList<DebugResourceOverwrite> Resources { get; set; } = [];
    }

    public class DebugProjectResult : JsonModelBase
    {
        [JsonPropertyName("complete")]
        public bool Complete { get; set; }

        [JsonPropertyName("folderId")]
        public Guid? FolderId { get; set; }

        [JsonPropertyName("internalFolderId")]
        public long? InternalFolderId { get; set; }

        [JsonPropertyName("folderKey")]
        public Guid? FolderKey { get; set; }

        [JsonPropertyName("folderDisplayName")]
        public string FolderDisplayName { get; set; }

        [JsonPropertyName("folderFullyQualifiedName")]
        public string FolderFullyQualifiedName { get; set; }
    }

    public class DeploymentAutoRequest : JsonModelBase
    {
        [JsonPropertyName("packageVersionKey")]
        public Guid PackageVersionKey { get; set; }

        [JsonPropertyName("installationFolderKey")]
        public Guid? InstallationFolderKey { get; set; }

        [JsonPropertyName("folderFullyQualifiedName")]
        public string FolderFullyQualifiedName { get; set; }

        [JsonPropertyName("overwrites")]
        public IReadOnlyList<ResourceOverwrite> Overwrites { get; set; } = [];
    }

    public class DeploymentDto : JsonModelBase
    {
        [JsonPropertyName("deploymentName")]
        public string DeploymentName { get; set; }

        [JsonPropertyName("packageName")]
        public string PackageName { get; set; }
    }

    public class LocationDto : JsonModelBase
    {
        [JsonPropertyName("key")]
        public string Key { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("isPersonalWorkspace")]
        public bool IsPersonalWorkspace { get; set; }
    }

    public class FirstPartyServiceConfigurationDto : JsonModelBase
    {
        [JsonPropertyName("serviceName")]
        public string ServiceName { get; set; }

        [JsonPropertyName("apiServiceName")]
        public string ApiServiceName { get; set; }

        [JsonPropertyName("omsServiceName")]
        public string OmsServiceName { get; set; }

        [JsonPropertyName("openIdScopes")]
        public IReadOnlyList<string> OpenIdScopes { get; set; } = [];

        [JsonPropertyName("solutionsBaseApiRoute")]
        public string SolutionsBaseApiRoute { get; set; }

        [JsonPropertyName("apiVersion")]
        public string ApiVersion { get; set; }
    }

    public class ResourceMetadataDto : JsonModelBase
    {
        [JsonPropertyName("kind")]
        public string Kind { get; set; }

        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("versions")]
        public IReadOnlyList<ResourceMetadataVersionDto> Versions { get; set; } = [];
    }

    public class ResourceMetadataVersionDto : JsonModelBase
    {
        [JsonPropertyName("version")]
        public ResourceVersion Version { get; set; }

        [JsonPropertyName("fileUpload")]
        public bool FileUpload { get; set; }

        [JsonPropertyName("fileUploadKinds")]
        public IReadOnlyList<FileUploadKind> FileUploadKinds { get; set; } = [];

        [JsonPropertyName("saveFileAtDesignTime")]
        public bool SaveFileAtDesignTime { get; set; }

        [JsonPropertyName("visibleInDesigner")]
        public bool VisibleInDesigner { get; set; }

        [JsonPropertyName("inPlaceUpgradeOnSameName")]
        public bool? InPlaceUpgradeOnSameName { get; set; }

        [JsonPropertyName("replaceOption")]
        public ReplaceOption ReplaceOption { get; set; }

        [JsonPropertyName("scope")]
        public ResourceScope Scope { get; set; }

        [JsonPropertyName("supportsDebugProvisioning")]
        public bool? SupportsDebugProvisioning { get; set; }

        [JsonPropertyName("supportsInLineCreation")]
        public bool SupportsInLineCreation { get; set; }

        [JsonPropertyName("spec")]
        public IReadOnlyList<ResourcePropertyMetadata> Spec { get; set; } = [];
    }

    public class FileUploadKind
    {
        [JsonPropertyName("key")]
        public string Key { get; set; }

        [JsonPropertyName("value")]
        public string Value { get; set; }
    }

    public class ResourceVersion : JsonModelBase
    {
        [JsonPropertyName("uri")]
        public string Uri { get; set; }

        [JsonPropertyName("info")]
        public string Info { get; set; }

        [JsonPropertyName("isCurrent")]
        public bool IsCurrent { get; set; }
    }

    /// <summary>
    /// The next four enums carry the names of their internal counterparts, which the mapper
    /// converts by name.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum ReplaceOption
    {
        None,
        SameName,
        SameNameAndType,
        Any,
        SameType
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum ResourceScope
    {
        Folder,
        Tenant,
        FolderAndTenant
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum LookupStrategy
    {
        None,
        CurrentSolutionFolder,
        Solution,
        Target,
        SolutionAndTarget
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum SpecPropertyCategory
    {
        Undefined,
        Basic,
        Advanced
    }

    public class ResourcePropertyMetadata : JsonModelBase
    {
        [JsonPropertyName("property")]
        public string Property { get; set; }

        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("referenceKind")]
        public string ReferenceKind { get; set; }

        [JsonPropertyName("arrayResourceType")]
        public string ArrayResourceType { get; set; }

        [JsonPropertyName("required")]
        public bool Required { get; set; }

        [JsonPropertyName("readOnly")]
        public bool? ReadOnly { get; set; }

        [JsonPropertyName("hidden")]
        public bool? Hidden { get; set; }

        [JsonPropertyName("displayOrder")]
        public int? DisplayOrder { get; set; }

        [JsonPropertyName("symbols")]
        public IReadOnlyList<string> Symbols { get; set; }

        [JsonPropertyName("regularExpression")]
        public string RegularExpression { get; set; }

        [JsonPropertyName("minimum")]
        public int? Minimum { get; set; }

        [JsonPropertyName("maximum")]
        public int? Maximum { get; set; }

        [JsonPropertyName("lookupStrategy")]
        public LookupStrategy? LookupStrategy { get; set; }

        [JsonPropertyName("componentRenderer")]
        public string ComponentRenderer { get; set; }

        [JsonPropertyName("lookupFilter")]
        public bool? LookupFilter { get; set; }

        [JsonPropertyName("defaultValue")]
        public object DefaultValue { get; set; }

        [JsonPropertyName("isDesignTimeEditable")]
        public bool IsDesignTimeEditable { get; set; }

        [JsonPropertyName("propertyCategory")]
        public SpecPropertyCategory? PropertyCategory { get; set; }

        [JsonPropertyName("choiceType")]
        public string ChoiceType { get; set; }

        [JsonPropertyName("choices")]
        public IReadOnlyList<Choice> Choices { get; set; }

        [JsonPropertyName("designTimeReadOnly")]
        public bool? DesignTimeReadOnly { get; set; }
    }

    public class Choice
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("value")]
        public object Value { get; set; }
    }

    public enum DeploymentUpgradeState { }
    public enum DeploymentUpgradeType { }
    public enum DeploymentValidationErrorType { }
    public enum DeploymentValidationStatus { }
    public enum PackageVersionOrigin { }
    public enum ProjectImportStatus { }
    public enum ResetConfigurationSource { }
    public enum SolutionDeploymentAction { }
    public enum SyncOption { }
    public enum UpgradeStatus { }

    public class BlobFileAccessDto : JsonModelBase { }
    public class Configuration : JsonModelBase { }
    public class ConfigurationPropertyDto : JsonModelBase { }
    public class CreateConfigurationCommand : JsonModelBase { }
    public class DependencyFileDto : JsonModelBase { }
    public class DependencyFileNameDto : JsonModelBase { }
    public class DeploymentActivateResponse : JsonModelBase { }
    public class DeploymentEntitiesDto : JsonModelBase { }
    public class DeploymentFile : JsonModelBase { }
    public class DeploymentRequest : JsonModelBase { }
    public class DeploymentResourceConflictResolveDto : JsonModelBase { }
    public class DeploymentResourceDifferences : JsonModelBase { }
    public class DeploymentResourceFolder : JsonModelBase { }
    public class DeploymentResourceLinkRequest : JsonModelBase { }
    public class DeploymentResourceReplacement : JsonModelBase { }
    public class DeploymentResourceReplacementDto : JsonModelBase { }
    public class DeploymentResourceValidation : JsonModelBase { }
    public class DeploymentRun : JsonModelBase { }
    public class DeploymentRunResponse : JsonModelBase { }
    public class DeploymentRunServiceStatus : JsonModelBase { }
    public class DeploymentUpgradeRequest : JsonModelBase { }
    public class DeploymentValidation : JsonModelBase { }
    public class DeploymentValidationContext : JsonModelBase { }
    public class DeploymentValidationResultDto : JsonModelBase { }
    public class DeploymentValidationResultV2Dto : JsonModelBase { }
    public class DeploymentsGetResourcesFilter : JsonModelBase { }
    public class DeploymentsSearchRequest : JsonModelBase { }
    public class FolderContextDto : JsonModelBase { }
    public class FolderDto : JsonModelBase { }
    public class ImportResultResourceIdentifier : JsonModelBase { }
    public class ImportResultResourceIdentifierError : JsonModelBase { }
    public class LookupResource : JsonModelBase { }
    public class LookupResource2 : JsonModelBase { }
    public class PackageInfo : JsonModelBase { }
    public class PackageVersion : JsonModelBase { }
    public class PackageVersionInfoDto : JsonModelBase { }
    public class PackageVersionSearchFilter : JsonModelBase { }
    public class PageInfoDtoOfDeploymentHistoryItemDto : JsonModelBase { }
    public class PageInfoDtoOfDeploymentResourceDetailsInfo : JsonModelBase { }
    public class PageInfoDtoOfDeploymentResourceInfo : JsonModelBase { }
    public class PageInfoDtoOfDeploymentSearchItemDto : JsonModelBase { }
    public class PageInfoDtoOfFolderDto : JsonModelBase { }
    public class PageInfoDtoOfPackageInfo : JsonModelBase { }
    public class PageInfoDtoOfPackageVersionInfo : JsonModelBase { }
    public class PageInfoDtoOfProjectInfo : JsonModelBase { }
    public class PageInfoDtoOfProjectResourceInfo : JsonModelBase { }
    public class PageInfoDtoOfRcsEntityModel : JsonModelBase { }
    public class PageInfoDtoOfRcsFolderHierarchy : JsonModelBase { }
    public class PageInfoDtoOfResourceStats : JsonModelBase { }
    public class PageInfoDtoOfSlimPackageVersionInfo : JsonModelBase { }
    public class ProjectCreateRequest : JsonModelBase { }
    public class ProjectDto : JsonModelBase { }
    public class ProjectRemoveResourceInfo : JsonModelBase { }
    public class ProjectResourcePropertyDto : JsonModelBase { }
    public class ProjectResourceReference : JsonModelBase { }
    public class ProjectUpdateModel : JsonModelBase { }
    public class ProjectsGetResourcesFilter : JsonModelBase { }
    public class PublishRequest : JsonModelBase { }
    public class RcsFolderHierarchy : JsonModelBase { }
    public class ResourceFileGroup : JsonModelBase { }
    public class SaveConfigurationResourceResponseDto : JsonModelBase { }
    public class SearchCommand : JsonModelBase { }
    public class SearchFilter : JsonModelBase { }
    public class SolutionProjectEntitiesDto : JsonModelBase { }
    public class SolutionStatusRequest : JsonModelBase { }
    public class SolutionStatusResponse : JsonModelBase { }
    public class SolutionUninstallResult : JsonModelBase { }
    public class WorkflowAction : JsonModelBase { }
    public class WorkflowError : JsonModelBase { }
}
