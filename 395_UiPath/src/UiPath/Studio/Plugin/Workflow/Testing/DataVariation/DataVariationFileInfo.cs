/*
 * Pairs a data variation file path with its variation type for JSON serialization.
 */
using System.Runtime.CompilerServices;
using UiPath.Studio.Plugin.Workflow.Contracts.DataVariation.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.Studio.Plugin.Workflow.Testing.DataVariation;

public record DataVariationFileInfo
{
    public string FilePath { get; set; }

    /// <summary>
    /// StringEnumConverter writes the enum by name, e.g. "Entity", instead of its number.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public DataVariationType DataVariationType { get; set; }

    public DataVariationFileInfo(string filePath, DataVariationType variationType)
    {
        FilePath = filePath;
        DataVariationType = variationType;
    }
}
