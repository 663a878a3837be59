namespace UiPath.Web.Client20_10.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    
    public class MLPackageMetaDataDto    {
        /// <summary>
        /// Initializes a new instance of the MLPackageMetaDataDto class.
        /// </summary>
        public MLPackageMetaDataDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the MLPackageMetaDataDto class.
        /// </summary>
        public MLPackageMetaDataDto(string changeLog = default(string), double? cpu = default(double?), string description = default(string), string displayName = default(string), double? gpu = default(double?), string inputDescription = default(string), string inputType = default(string), double? memory = default(double?), string mlPackageLanguage = default(string), string name = default(string), string outputDescription = default(string), string processorType = default(string), string stagingUri = default(string))
        {
            // Metadata sent with a package or version creation request. No Validate method exists,
            // so no field is required or length-checked on the client.
            ChangeLog = changeLog;
            // Cpu, Gpu and Memory are nullable doubles; a null value leaves the amount unspecified
            // rather than setting it to zero.
            Cpu = cpu;
            Description = description;
            DisplayName = displayName;
            Gpu = gpu;
            InputDescription = inputDescription;
            InputType = inputType;
            Memory = memory;
            // MlPackageLanguage and ProcessorType are free text and are not checked here.
            MlPackageLanguage = mlPackageLanguage;
            Name = name;
            OutputDescription = outputDescription;
            ProcessorType = processorType;
            // StagingUri is kept as a string, not a Uri, so an unparseable address is not rejected
            // at this point.
            StagingUri = stagingUri;
        }
    
        /// <summary>
        /// Gets or sets the ChangeLog value.
        /// </summary>
        [JsonProperty(PropertyName = "ChangeLog")]
        public string ChangeLog { get; set; }
    
        /// <summary>
        /// Gets or sets the Cpu value.
        /// </summary>
        [JsonProperty(PropertyName = "Cpu")]
        public double? Cpu { get; set; }
    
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
        /// Gets or sets the Gpu value.
        /// </summary>
        [JsonProperty(PropertyName = "Gpu")]
        public double? Gpu { get; set; }
    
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
        /// Gets or sets the Memory value.
        /// </summary>
        [JsonProperty(PropertyName = "Memory")]
        public double? Memory { get; set; }
    
        /// <summary>
        /// Gets or sets the MlPackageLanguage value.
        /// </summary>
        [JsonProperty(PropertyName = "MlPackageLanguage")]
        public string MlPackageLanguage { get; set; }
    
        /// <summary>
        /// Gets or sets the Name value.
        /// </summary>
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
    
        /// <summary>
        /// Gets or sets the OutputDescription value.
        /// </summary>
        [JsonProperty(PropertyName = "OutputDescription")]
        public string OutputDescription { get; set; }
    
        /// <summary>
        /// Gets or sets the ProcessorType value.
        /// </summary>
        [JsonProperty(PropertyName = "ProcessorType")]
        public string ProcessorType { get; set; }
    
        /// <summary>
        /// Gets or sets the StagingUri value.
        /// </summary>
        [JsonProperty(PropertyName = "StagingUri")]
        public string StagingUri { get; set; }
    }
}
