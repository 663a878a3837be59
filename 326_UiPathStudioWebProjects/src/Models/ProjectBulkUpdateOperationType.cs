/*
 * Kinds of change an operation carries; StringEnumConverter writes them to JSON as names, not
 * numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.Studio.WebProjects.Models
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ProjectBulkUpdateOperationType
    {
        Remove,

        Update,

        Move,

        Rename,
        Add,
    }
}
