using System;
using System.IO.Abstractions;
using System.Text;
using Newtonsoft.Json;
using UiPath.Studio.Activities.Api.Forms;

namespace UiPath.Studio.Forms.Shared;

/// <summary>
/// Reads form files: UTF-8 JSON whose form ids are plain strings.
/// </summary>
public static class FormSerializer
{
    public static FormFileSchema DeserializeFromFile(IFileSystem fileSystem, string filePath)
        => Deserialize(fileSystem.File.ReadAllText(filePath, Encoding.UTF8));

    public static FormFileSchema Deserialize(string schema)
        => JsonConvert.DeserializeObject<FormFileSchema>(schema, new FormIdJsonConverter());
}

/// <summary>
/// Writes a form id as its value and reads it back from a string.
/// </summary>
public class FormIdJsonConverter : JsonConverter<FormSourceId>
{
    public override void WriteJson(JsonWriter writer, FormSourceId value, JsonSerializer serializer)
        => writer.WriteValue(value?.Value);

    public override FormSourceId ReadJson(JsonReader reader, Type objectType, FormSourceId existingValue, bool hasExistingValue, JsonSerializer serializer)
        => reader.Value is string value ? new FormSourceId(value) : null;
}
