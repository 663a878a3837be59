namespace UiPath.Web.Client20_10.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    
    /// <summary>
    /// Represents a ML Package Version but without considering it's binary.
    /// </summary>
    public class MLPackageVersionDto    {
        /// <summary>
        /// Initializes a new instance of the MLPackageVersionDto class.
        /// </summary>
        public MLPackageVersionDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the MLPackageVersionDto class.
        /// </summary>
        public MLPackageVersionDto(string accountId = default(string), string activityDetail = default(string), string activityDocumentation = default(string), string activityVersion = default(string), string author = default(string), string changeLog = default(string), string contentUri = default(string), double? cpu = default(double?), string createdBy = default(string), System.DateTime? createdOn = default(System.DateTime?), string defaultValue = default(string), string description = default(string), double? gpu = default(double?), string id = default(string), string inputDescription = default(string), string inputType = default(string), bool? isMLPackagePublic = default(bool?), bool? isPublic = default(bool?), bool? isPublicTenant = default(bool?), double? memory = default(double?), string mlPackageId = default(string), string mlPackageLanguage = default(string), string mlPackageName = default(string), string modifiedBy = default(string), System.DateTime? modifiedOn = default(System.DateTime?), string organizationId = default(string), string outputDescription = default(string), string processor = default(string), string status = default(string), string tags = default(string), string tenantId = default(string), int? version = default(int?))
        {
            // All thirty-two arguments are optional and assigned unchanged, so any subset may be
            // null.
            AccountId = accountId;
            ActivityDetail = activityDetail;
            ActivityDocumentation = activityDocumentation;
            ActivityVersion = activityVersion;
            Author = author;
            ChangeLog = changeLog;
            // ContentUri is a plain string, so it is not parsed or checked as an address.
            ContentUri = contentUri;
            // Cpu, Gpu and Memory are nullable doubles, the same shape as in MLPackageMetaDataDto.
            Cpu = cpu;
            CreatedBy = createdBy;
            CreatedOn = createdOn;
            // DefaultValue is opaque text and is not interpreted here.
            DefaultValue = defaultValue;
            Description = description;
            Gpu = gpu;
            Id = id;
            InputDescription = inputDescription;
            InputType = inputType;
            // Three separate public flags exist: one for the parent package, one for this version,
            // and one tied to the tenant. Each may be null independently.
            IsMLPackagePublic = isMLPackagePublic;
            IsPublic = isPublic;
            IsPublicTenant = isPublicTenant;
            Memory = memory;
            // MlPackageId and MlPackageName are stored separately, so nothing keeps them
            // consistent with the parent MLPackageDto.
            MlPackageId = mlPackageId;
            MlPackageLanguage = mlPackageLanguage;
            MlPackageName = mlPackageName;
            ModifiedBy = modifiedBy;
            ModifiedOn = modifiedOn;
            OrganizationId = organizationId;
            OutputDescription = outputDescription;
            // Processor is free text, as is Status; neither is checked against fixed values.
            Processor = processor;
            Status = status;
            // Tags is a single string, not a list; any separator inside it is left to the caller.
            Tags = tags;
            TenantId = tenantId;
            // Version is a nullable int and is not checked for sign or range.
            Version = version;
        }
    
        /// <summary>
        /// Gets or sets the AccountId value.
        /// </summary>
        [JsonProperty(PropertyName = "AccountId")]
        public string AccountId { get; set; }
    
        /// <summary>
        /// Gets or sets the ActivityDetail value.
        /// </summary>
        [JsonProperty(PropertyName = "ActivityDetail")]
        public string ActivityDetail { get; set; }
    
        /// <summary>
        /// Gets or sets the ActivityDocumentation value.
        /// </summary>
        [JsonProperty(PropertyName = "ActivityDocumentation")]
        public string ActivityDocumentation { get; set; }
    
        /// <summary>
        /// Gets or sets the ActivityVersion value.
        /// </summary>
        [JsonProperty(PropertyName = "ActivityVersion")]
        public string ActivityVersion { get; set; }
    
        /// <summary>
        /// Gets or sets the Author value.
        /// </summary>
        [JsonProperty(PropertyName = "Author")]
        public string Author { get; set; }
    
        /// <summary>
        /// Gets or sets the ChangeLog value.
        /// </summary>
        [JsonProperty(PropertyName = "ChangeLog")]
        public string ChangeLog { get; set; }
    
        /// <summary>
        /// Gets or sets the ContentUri value.
        /// </summary>
        [JsonProperty(PropertyName = "ContentUri")]
        public string ContentUri { get; set; }
    
        /// <summary>
        /// Gets or sets the Cpu value.
        /// </summary>
        [JsonProperty(PropertyName = "Cpu")]
        public double? Cpu { get; set; }
    
        /// <summary>
        /// Gets or sets the CreatedBy value.
        /// </summary>
        [JsonProperty(PropertyName = "CreatedBy")]
        public string CreatedBy { get; set; }
    
        /// <summary>
        /// Gets or sets the CreatedOn value.
        /// </summary>
        [JsonProperty(PropertyName = "CreatedOn")]
        public System.DateTime? CreatedOn { get; set; }
    
        /// <summary>
        /// Gets or sets the DefaultValue value.
        /// </summary>
        [JsonProperty(PropertyName = "DefaultValue")]
        public string DefaultValue { get; set; }
    
        /// <summary>
        /// Gets or sets the Description value.
        /// </summary>
        [JsonProperty(PropertyName = "Description")]
        public string Description { get; set; }
    
        /// <summary>
        /// Gets or sets the Gpu value.
        /// </summary>
        [JsonProperty(PropertyName = "Gpu")]
        public double? Gpu { get; set; }
    
        /// <summary>
        /// Gets or sets the Id value.
        /// </summary>
        [JsonProperty(PropertyName = "Id")]
        public string Id { get; set; }
    
        /// <summary>
        /// Gets or sets the InputDescription value.
        /// </summary>
        [JsonProperty(PropertyName = "InputDescription")]
        public string InputDescription { get; set; }
    
        /// <summary>
        /// Gets or sets the InputType value.
        /// </summary>
        [JsonProperty(PropertyName = "InputType")]
        public string InputType { get; set; }
    
        /// <summary>
        /// Whether or not the parent package is public
        /// </summary>
        [JsonProperty(PropertyName = "IsMLPackagePublic")]
        public bool? IsMLPackagePublic { get; set; }
    
        /// <summary>
        /// Gets or sets the IsPublic value.
        /// </summary>
        [JsonProperty(PropertyName = "IsPublic")]
        public bool? IsPublic { get; set; }
    
        /// <summary>
        /// Gets or sets the IsPublicTenant value.
        /// </summary>
        [JsonProperty(PropertyName = "IsPublicTenant")]
        public bool? IsPublicTenant { get; set; }
    
        /// <summary>
        /// Gets or sets the Memory value.
        /// </summary>
        [JsonProperty(PropertyName = "Memory")]
        public double? Memory { get; set; }
    
        /// <summary>
        /// Gets or sets the MlPackageId value.
        /// </summary>
        [JsonProperty(PropertyName = "MlPackageId")]
        public string MlPackageId { get; set; }
    
        /// <summary>
        /// Gets or sets the MlPackageLanguage value.
        /// </summary>
        [JsonProperty(PropertyName = "MlPackageLanguage")]
        public string MlPackageLanguage { get; set; }
    
        /// <summary>
        /// Gets or sets the MlPackageName value.
        /// </summary>
        [JsonProperty(PropertyName = "MlPackageName")]
        public string MlPackageName { get; set; }
    
        /// <summary>
        /// Gets or sets the ModifiedBy value.
        /// </summary>
        [JsonProperty(PropertyName = "ModifiedBy")]
        public string ModifiedBy { get; set; }
    
        /// <summary>
        /// Gets or sets the ModifiedOn value.
        /// </summary>
        [JsonProperty(PropertyName = "ModifiedOn")]
        public System.DateTime? ModifiedOn { get; set; }
    
        /// <summary>
        /// Gets or sets the OrganizationId value.
        /// </summary>
        [JsonProperty(PropertyName = "OrganizationId")]
        public string OrganizationId { get; set; }
    
        /// <summary>
        /// Gets or sets the OutputDescription value.
        /// </summary>
        [JsonProperty(PropertyName = "OutputDescription")]
        public string OutputDescription { get; set; }
    
        /// <summary>
        /// Gets or sets the Processor value.
        /// </summary>
        [JsonProperty(PropertyName = "Processor")]
        public string Processor { get; set; }
    
        /// <summary>
        /// Gets or sets the Status value.
        /// </summary>
        [JsonProperty(PropertyName = "Status")]
        public string Status { get; set; }
    
        /// <summary>
        /// Gets or sets the Tags value.
        /// </summary>
        [JsonProperty(PropertyName = "Tags")]
        public string Tags { get; set; }
    
        /// <summary>
        /// Gets or sets the TenantId value.
        /// </summary>
        [JsonProperty(PropertyName = "TenantId")]
        public string TenantId { get; set; }
    
        /// <summary>
        /// Gets or sets the Version value.
        /// </summary>
        [JsonProperty(PropertyName = "Version")]
        public int? Version { get; set; }
    }
}
