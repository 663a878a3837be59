/*
 * Whether an operation targets a folder or a file; serialized by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace UiPath.Studio.WebProjects.Models
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ProjectBulkUpdateResourceType
    {
        Folder,

        File,
    }
}
