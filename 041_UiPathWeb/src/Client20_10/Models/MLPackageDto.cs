namespace UiPath.Web.Client20_10.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    
    /// <summary>
    /// Represents a ML Package but without considering it's binary.
    /// </summary>
    public class MLPackageDto    {
        /// <summary>
        /// Initializes a new instance of the MLPackageDto class.
        /// </summary>
        public MLPackageDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the MLPackageDto class.
        /// </summary>
        public MLPackageDto(string accountId = default(string), string createdBy = default(string), System.DateTime? createdOn = default(System.DateTime?), string description = default(string), string displayName = default(string), Blob icon = default(Blob), string id = default(string), string inputType = default(string), bool? isPublic = default(bool?), int? lastUploadedVersion = default(int?), System.DateTime? lastVersionUploadedOn = default(System.DateTime?), double? latestVersionCpu = default(double?), double? latestVersionGpu = default(double?), string latestVersionInputDescription = default(string), double? latestVersionMemory = default(double?), string latestVersionOutputDescription = default(string), System.Collections.Generic.IList<MLPackageVersionDto> mlPackageVersions = default(System.Collections.Generic.IList<MLPackageVersionDto>), string modifiedBy = default(string), System.DateTime? modifiedOn = default(System.DateTime?), string name = default(string), string organizationId = default(string), string status = default(string), string tenantId = default(string), string type = default(string))
        {
            // All twenty-four arguments are optional and copied as given, so a partly filled
            // response builds without error.
            AccountId = accountId;
            CreatedBy = createdBy;
            CreatedOn = createdOn;
            Description = description;
            DisplayName = displayName;
            // Icon holds a Blob object rather than raw bytes and may be null.
            Icon = icon;
            Id = id;
            InputType = inputType;
            // IsPublic is a nullable bool, so three states are possible: true, false and not
            // given.
            IsPublic = isPublic;
            // LastUploadedVersion is an int; it is not tied in code to the Version values in
            // MlPackageVersions.
            LastUploadedVersion = lastUploadedVersion;
            LastVersionUploadedOn = lastVersionUploadedOn;
            // The latest-version CPU, GPU and memory figures are doubles and may be fractional or
            // null.
            LatestVersionCpu = latestVersionCpu;
            LatestVersionGpu = latestVersionGpu;
            LatestVersionInputDescription = latestVersionInputDescription;
            LatestVersionMemory = latestVersionMemory;
            LatestVersionOutputDescription = latestVersionOutputDescription;
            // The version list is stored by reference and may be null or empty; no ordering is
            // imposed.
            MlPackageVersions = mlPackageVersions;
            ModifiedBy = modifiedBy;
            ModifiedOn = modifiedOn;
            Name = name;
            OrganizationId = organizationId;
            // Status and Type are free-text strings and are not checked against any set of values.
            Status = status;
            TenantId = tenantId;
            Type = type;
        }
    
        /// <summary>
        /// Gets or sets the AccountId value.
        /// </summary>
        [JsonProperty(PropertyName = "AccountId")]
        public string AccountId { get; set; }
    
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
        /// Gets or sets the Description value.
        /// </summary>
        [JsonProperty(PropertyName = "Description")]
        public string Description { get; set; }
    
        /// <summary>
        /// Gets or sets the DisplayName value.
        /// </summary>
        [JsonProperty(PropertyName = "DisplayName")]
        public string DisplayName { get; set; }
    
        /// <summary>
        /// Gets or sets the Icon value.
        /// </summary>
        [JsonProperty(PropertyName = "Icon")]
        public Blob Icon { get; set; }
    
        /// <summary>
        /// Gets or sets the Id value.
        /// </summary>
        [JsonProperty(PropertyName = "Id")]
        public string Id { get; set; }
    
        /// <summary>
        /// Gets or sets the InputType value.
        /// </summary>
        [JsonProperty(PropertyName = "InputType")]
        public string InputType { get; set; }
    
        /// <summary>
        /// Gets or sets the IsPublic value.
        /// </summary>
        [JsonProperty(PropertyName = "IsPublic")]
        public bool? IsPublic { get; set; }
    
        /// <summary>
        /// Gets or sets the LastUploadedVersion value.
        /// </summary>
        [JsonProperty(PropertyName = "LastUploadedVersion")]
        public int? LastUploadedVersion { get; set; }
    
        /// <summary>
        /// Gets or sets the LastVersionUploadedOn value.
        /// </summary>
        [JsonProperty(PropertyName = "LastVersionUploadedOn")]
        public System.DateTime? LastVersionUploadedOn { get; set; }
    
        /// <summary>
        /// Gets or sets the LatestVersionCpu value.
        /// </summary>
        [JsonProperty(PropertyName = "LatestVersionCpu")]
        public double? LatestVersionCpu { get; set; }
    
        /// <summary>
        /// Gets or sets the LatestVersionGpu value.
        /// </summary>
        [JsonProperty(PropertyName = "LatestVersionGpu")]
        public double? LatestVersionGpu { get; set; }
    
        /// <summary>
        /// Gets or sets the LatestVersionInputDescription value.
        /// </summary>
        [JsonProperty(PropertyName = "LatestVersionInputDescription")]
        public string LatestVersionInputDescription { get; set; }
    
        /// <summary>
        /// Gets or sets the LatestVersionMemory value.
        /// </summary>
        [JsonProperty(PropertyName = "LatestVersionMemory")]
        public double? LatestVersionMemory { get; set; }
    
        /// <summary>
        /// Gets or sets the LatestVersionOutputDescription value.
        /// </summary>
        [JsonProperty(PropertyName = "LatestVersionOutputDescription")]
        public string LatestVersionOutputDescription { get; set; }
    
        /// <summary>
        /// Gets or sets the MlPackageVersions value.
        /// </summary>
        [JsonProperty(PropertyName = "MlPackageVersions")]
        public System.Collections.Generic.IList<MLPackageVersionDto> MlPackageVersions { get; set; }
    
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
        /// Gets or sets the Name value.
        /// </summary>
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
    
        /// <summary>
        /// Gets or sets the OrganizationId value.
        /// </summary>
        [JsonProperty(PropertyName = "OrganizationId")]
        public string OrganizationId { get; set; }
    
        /// <summary>
        /// Gets or sets the Status value.
        /// </summary>
        [JsonProperty(PropertyName = "Status")]
        public string Status { get; set; }
    
        /// <summary>
        /// Gets or sets the TenantId value.
        /// </summary>
        [JsonProperty(PropertyName = "TenantId")]
        public string TenantId { get; set; }
    
        /// <summary>
        /// Gets or sets the Type value.
        /// </summary>
        [JsonProperty(PropertyName = "Type")]
        public string Type { get; set; }
    }
}
