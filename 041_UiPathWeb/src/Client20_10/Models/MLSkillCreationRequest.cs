namespace UiPath.Web.Client20_10.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    
    /// <summary>
    /// Represents the input for the creation of a ML skill.
    /// </summary>
    public class MLSkillCreationRequest    {
        /// <summary>
        /// Initializes a new instance of the MLSkillCreationRequest class.
        /// </summary>
        public MLSkillCreationRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the MLSkillCreationRequest class.
        /// </summary>
        public MLSkillCreationRequest(int? deploymentsRequired = default(int?), string description = default(string), int? gpuRequired = default(int?), string mlPackageId = default(string), string mlPackageVersionId = default(string), string name = default(string), string processor = default(string))
        {
            // DeploymentsRequired and GpuRequired are nullable ints with no range check, so zero,
            // negative or null values are sent as given.
            DeploymentsRequired = deploymentsRequired;
            Description = description;
            GpuRequired = gpuRequired;
            // The package and version are referred to by id strings only, so neither id is checked
            // to exist or to match the other.
            MlPackageId = mlPackageId;
            MlPackageVersionId = mlPackageVersionId;
            // Name and Description have no length or presence rules on the client, unlike the
            // validated models.
            Name = name;
            // Processor is free text with no fixed set of values.
            Processor = processor;
        }
    
        /// <summary>
        /// Gets or sets the DeploymentsRequired value.
        /// </summary>
        [JsonProperty(PropertyName = "DeploymentsRequired")]
        public int? DeploymentsRequired { get; set; }
    
        /// <summary>
        /// Gets or sets the Description value.
        /// </summary>
        [JsonProperty(PropertyName = "Description")]
        public string Description { get; set; }
    
        /// <summary>
        /// Gets or sets the GpuRequired value.
        /// </summary>
        [JsonProperty(PropertyName = "GpuRequired")]
        public int? GpuRequired { get; set; }
    
        /// <summary>
        /// Gets or sets the MlPackageId value.
        /// </summary>
        [JsonProperty(PropertyName = "MlPackageId")]
        public string MlPackageId { get; set; }
    
        /// <summary>
        /// Gets or sets the MlPackageVersionId value.
        /// </summary>
        [JsonProperty(PropertyName = "MlPackageVersionId")]
        public string MlPackageVersionId { get; set; }
    
        /// <summary>
        /// Gets or sets the Name value.
        /// </summary>
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
    
        /// <summary>
        /// Gets or sets the Processor value.
        /// </summary>
        [JsonProperty(PropertyName = "Processor")]
        public string Processor { get; set; }
    }
}
