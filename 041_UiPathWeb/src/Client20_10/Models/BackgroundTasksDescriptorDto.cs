namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// Internal Execution
    /// </summary>
    public class BackgroundTasksDescriptorDto
    {
        /// <summary>
        /// Initializes a new instance of the BackgroundTasksDescriptorDto
        /// class.
        /// </summary>
        public BackgroundTasksDescriptorDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the BackgroundTasksDescriptorDto
        /// class.
        /// </summary>
        public BackgroundTasksDescriptorDto(string tableFullName = default(string), string handlerType = default(string), IList<ArgsPropertyDescriptorDto> argsPropertyDescriptors = default(IList<ArgsPropertyDescriptorDto>))
        {
            TableFullName = tableFullName;
            HandlerType = handlerType;
            // The caller's list is stored by reference, so later changes to it show through this
            // property.
            ArgsPropertyDescriptors = argsPropertyDescriptors;
        }

        /// <summary>
        /// These wire names are camelCase, unlike the PascalCase names on the audit log types. The
        /// attribute fixes them, so renaming the C# property leaves the JSON unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "tableFullName")]
        public string TableFullName { get; set; }

        [JsonProperty(PropertyName = "handlerType")]
        public string HandlerType { get; set; }

        [JsonProperty(PropertyName = "argsPropertyDescriptors")]
        public IList<ArgsPropertyDescriptorDto> ArgsPropertyDescriptors { get; set; }

    }
}
