/*
 * Resource and operation kinds for bulk project updates; StringEnumConverter makes Json.NET write
 * them as names such as "Folder" or "Rename" instead of numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.Studio.Shell.WebProjects.Models
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ProjectBulkUpdateResourceType
    {
        Folder, File
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ProjectBulkUpdateOperationType
    {
        Remove, Update, Move, Rename, Add
    }
}
