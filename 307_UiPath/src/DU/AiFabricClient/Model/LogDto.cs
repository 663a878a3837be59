/*
 * Defines the JSON shapes for ML skills and for paged lists of log and skill records, with each C#
 * property tied to a camelCase wire name through Newtonsoft.Json. MLSkillDto holds a skill's
 * identity, ownership, versioning, deployment and usage fields. The two page-listing classes wrap
 * a list with its page number, page size and total count. Every member is a nullable type, so a
 * field missing from the JSON stays null instead of becoming zero. The empty constructors support
 * deserialization, and the other constructors copy each argument into its property without checks.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace UiPath.DU.AiFabricClient.Model
{
    public class MLSkillDto
    {
        /// <summary>
        /// Newtonsoft calls this public parameterless constructor when deserializing and then fills
        /// properties through their setters; without it the serializer would try to match JSON
        /// names to the parameterized constructor's arguments instead.
        /// </summary>
        public MLSkillDto() {}

        /// <summary>
        /// Every argument defaults to null, so a caller can name only what it needs. For example,
        /// new MLSkillDto(name: "a", currentVersion: 2) leaves the other 27 properties null. Values
        /// are stored exactly as given.
        /// </summary>
        public MLSkillDto(string accessUri = default(string), string accountId = default(string), int? blockedDeployments = default(int?), int? blockedGpu = default(int?), string connectionId = default(string), string createdBy = default(string), System.DateTime? createdOn = default(System.DateTime?), int? currentVersion = default(int?), string deploymentStatus = default(string), string description = default(string), string id = default(string), string inputDescription = default(string), string inputType = default(string), string mlPackageId = default(string), string mlPackageName = default(string), string mlPackageOwnedByAccountId = default(string), string mlPackageOwnedByTenantId = default(string), string modifiedBy = default(string), System.DateTime? modifiedOn = default(System.DateTime?), string name = default(string), string organizationId = default(string), string outputDescription = default(string), long? predictionCount = default(long?), int? previousVersion = default(int?), string processor = default(string), string source = default(string), string status = default(string), string tenantId = default(string), string projectId = default(string))
        {
            this.AccessUri = accessUri;
            this.AccountId = accountId;
            this.BlockedDeployments = blockedDeployments;
            this.BlockedGpu = blockedGpu;
            this.ConnectionId = connectionId;
            this.CreatedBy = createdBy;
            this.CreatedOn = createdOn;
            this.CurrentVersion = currentVersion;
            this.DeploymentStatus = deploymentStatus;
            this.Description = description;
            this.Id = id;
            this.InputDescription = inputDescription;
            this.InputType = inputType;
            this.MlPackageId = mlPackageId;
            this.MlPackageName = mlPackageName;
            this.MlPackageOwnedByAccountId = mlPackageOwnedByAccountId;
            this.MlPackageOwnedByTenantId = mlPackageOwnedByTenantId;
            this.ModifiedBy = modifiedBy;
            this.ModifiedOn = modifiedOn;
            this.Name = name;
            this.OrganizationId = organizationId;
            this.OutputDescription = outputDescription;
            this.PredictionCount = predictionCount;
            this.PreviousVersion = previousVersion;
            this.Processor = processor;
            this.Source = source;
            this.Status = status;
            this.TenantId = tenantId;
            this.ProjectId = projectId;
        }
        
        /// <summary>
        /// The PropertyName string, not the C# name, decides the JSON key, so a C# property can be
        /// renamed safely but editing this string breaks the mapping for that field.
        /// </summary>
        [JsonProperty(PropertyName = "accessUri")]
        public string AccessUri { get; set; }
        
        [JsonProperty(PropertyName = "accountId")]
        public string AccountId { get; set; }
        
        [JsonProperty(PropertyName = "blockedDeployments")]
        public int? BlockedDeployments { get; set; }
        
        [JsonProperty(PropertyName = "blockedGpu")]
        public int? BlockedGpu { get; set; }
        
        [JsonProperty(PropertyName = "connectionId")]
        public string ConnectionId { get; set; }
        
        [JsonProperty(PropertyName = "createdBy")]
        public string CreatedBy { get; set; }
        
        /// <summary>
        /// A nullable DateTime stays null when the JSON omits it or sends null, which lets callers
        /// tell "unknown" apart from a real timestamp.
        /// </summary>
        [JsonProperty(PropertyName = "createdOn")]
        public System.DateTime? CreatedOn { get; set; }
        
        /// <summary>
        /// CurrentVersion and PreviousVersion are independent nullable values, and nothing here
        /// checks how one relates to the other.
        /// </summary>
        [JsonProperty(PropertyName = "currentVersion")]
        public int? CurrentVersion { get; set; }
        
        [JsonProperty(PropertyName = "deploymentStatus")]
        public string DeploymentStatus { get; set; }
        
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }
        
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        
        [JsonProperty(PropertyName = "inputDescription")]
        public string InputDescription { get; set; }
        
        [JsonProperty(PropertyName = "inputType")]
        public string InputType { get; set; }
        
        [JsonProperty(PropertyName = "mlPackageId")]
        public string MlPackageId { get; set; }
        
        [JsonProperty(PropertyName = "mlPackageName")]
        public string MlPackageName { get; set; }
        
        [JsonProperty(PropertyName = "mlPackageOwnedByAccountId")]
        public string MlPackageOwnedByAccountId { get; set; }
        
        [JsonProperty(PropertyName = "mlPackageOwnedByTenantId")]
        public string MlPackageOwnedByTenantId { get; set; }
        
        [JsonProperty(PropertyName = "modifiedBy")]
        public string ModifiedBy { get; set; }
        
        [JsonProperty(PropertyName = "modifiedOn")]
        public System.DateTime? ModifiedOn { get; set; }
        
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        
        [JsonProperty(PropertyName = "organizationId")]
        public string OrganizationId { get; set; }
        
        [JsonProperty(PropertyName = "outputDescription")]
        public string OutputDescription { get; set; }
        
        /// <summary>
        /// This uses long where the other counters use int, so a prediction count above
        /// Int32.MaxValue deserializes without overflow.
        /// </summary>
        [JsonProperty(PropertyName = "predictionCount")]
        public long? PredictionCount { get; set; }
        
        [JsonProperty(PropertyName = "previousVersion")]
        public int? PreviousVersion { get; set; }
        
        [JsonProperty(PropertyName = "processor")]
        public string Processor { get; set; }
        
        [JsonProperty(PropertyName = "source")]
        public string Source { get; set; }
        
        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }
        
        [JsonProperty(PropertyName = "tenantId")]
        public string TenantId { get; set; }
        
        [JsonProperty(PropertyName = "projectId")]
        public string ProjectId { get; set; }
    }
    

    /// <summary>
    /// DataList is null when the response omits it, so callers must check it before enumerating.
    /// Nothing here checks its Count against PageSize or TotalCount.
    /// </summary>
    public class PageListingDtoOfMLLogDto 
    {
        public PageListingDtoOfMLLogDto() {}

        /// <summary>
        /// The list reference is stored as passed, so later changes to the caller's list show
        /// through DataList.
        /// </summary>
        public PageListingDtoOfMLLogDto(System.Collections.Generic.IList<MLLogDto> dataList = default(System.Collections.Generic.IList<MLLogDto>), int? pageNum = default(int?), int? pageSize = default(int?), long? totalCount = default(long?))
        {
            this.DataList = dataList;
            this.PageNum = pageNum;
            this.PageSize = pageSize;
            this.TotalCount = totalCount;
        }
        
        [JsonProperty(PropertyName = "dataList")]
        public System.Collections.Generic.IList<MLLogDto> DataList { get; set; }
        
        [JsonProperty(PropertyName = "pageNum")]
        public int? PageNum { get; set; }
        
        [JsonProperty(PropertyName = "pageSize")]
        public int? PageSize { get; set; }
        
        /// <summary>
        /// TotalCount is a long, while PageNum and PageSize are ints, so the overall total can
        /// exceed the int range even though a single page cannot.
        /// </summary>
        [JsonProperty(PropertyName = "totalCount")]
        public long? TotalCount { get; set; }
    }
    
    
    /// <summary>
    /// This has the same shape and JSON names as the log listing, but holds MLSkillDto elements. An
    /// edit to one listing class is not reflected in the other.
    /// </summary>
    public class PageListingDtoOfMLSkillDto 
    {
        public PageListingDtoOfMLSkillDto() {}

        public PageListingDtoOfMLSkillDto(System.Collections.Generic.IList<MLSkillDto> dataList = default(System.Collections.Generic.IList<MLSkillDto>), int? pageNum = default(int?), int? pageSize = default(int?), long? totalCount = default(long?))
        {
            this.DataList = dataList;
            this.PageNum = pageNum;
            this.PageSize = pageSize;
            this.TotalCount = totalCount;
        }
        
        [JsonProperty(PropertyName = "dataList")]
        public System.Collections.Generic.IList<MLSkillDto> DataList { get; set; }
        
        [JsonProperty(PropertyName = "pageNum")]
        public int? PageNum { get; set; }
        
        [JsonProperty(PropertyName = "pageSize")]
        public int? PageSize { get; set; }
        
        [JsonProperty(PropertyName = "totalCount")]
        public long? TotalCount { get; set; }
    }
}
