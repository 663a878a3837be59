namespace UiPath.Web.Client20_10.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    
    /// <summary>
    /// Extra details attached to a log record. Two JSON names contain spaces, so they cannot be
    /// bound by matching C# member names alone.
    /// </summary>
    public class MLLogDtoMetadata    {
        /// <summary>
        /// Initializes a new instance of the MLLogDtoMetadata class.
        /// </summary>
        public MLLogDtoMetadata()
        {
        }

        /// <summary>
        /// Initializes a new instance of the MLLogDtoMetadata class.
        /// </summary>
        public MLLogDtoMetadata(System.Nullable<int> mLPackageVersion = default(System.Nullable<int>), string mLPackageName = default(string), string mLSkillName = default(string), System.Nullable<int> mLSkillVersion = default(System.Nullable<int>), System.Nullable<int> aIRobot = default(System.Nullable<int>), System.Nullable<int> aIGPU = default(System.Nullable<int>))
        {
            // Package and skill versions are int, whereas MLPackageDto.LastUploadedVersion is a
            // nullable int as well; all of them may be null.
            MLPackageVersion = mLPackageVersion;
            MLPackageName = mLPackageName;
            MLSkillName = mLSkillName;
            MLSkillVersion = mLSkillVersion;
            // The resource counts here are int, while MLLicenseField uses long for similar
            // figures, so large values do not carry over between them.
            AIRobot = aIRobot;
            // The JSON names for the last two fields are "AI Robot" and "AI GPU", with a space,
            // unlike MLLicenseField's "AI_ROBOT" and "AI_GPU".
            AIGPU = aIGPU;
        }
    
        /// <summary>
        /// Gets or sets the MLPackageVersion value.
        /// </summary>
        [JsonProperty(PropertyName = "MLPackageVersion")]
        public System.Nullable<int> MLPackageVersion { get; set; }
    
        /// <summary>
        /// Gets or sets the MLPackageName value.
        /// </summary>
        [JsonProperty(PropertyName = "MLPackageName")]
        public string MLPackageName { get; set; }
    
        /// <summary>
        /// Gets or sets the MLSkillName value.
        /// </summary>
        [JsonProperty(PropertyName = "MLSkillName")]
        public string MLSkillName { get; set; }
    
        /// <summary>
        /// Gets or sets the MLSkillVersion value.
        /// </summary>
        [JsonProperty(PropertyName = "MLSkillVersion")]
        public System.Nullable<int> MLSkillVersion { get; set; }
    
        /// <summary>
        /// Gets or sets the AI Robot value.
        /// </summary>
        [JsonProperty(PropertyName = "AI Robot")]
        public System.Nullable<int> AIRobot { get; set; }
    
        /// <summary>
        /// Gets or sets the AI GPU value.
        /// </summary>
        [JsonProperty(PropertyName = "AI GPU")]
        public System.Nullable<int> AIGPU { get; set; }
    }
}
